/*
 * Handles pointer interaction for chart annotations. It builds draw data for the selection nibs,
 * hit-tests them and the annotation body, and turns pointer events into rotate, resize, anchor,
 * target and move edits. InteractiveDeviceStateChanged reads m_eMouseOverState to pick an edit
 * mode, and on entering Selecting it saves the current geometry. Each later move computes new
 * values from those saved values and the live pointer, then raises the matching ByUser event and
 * ChildPropertyChanged. Geometry is kept per sweep page in parallel field sets suffixed 0 and 1.
 * Virtual hooks cover page detection, wheel input and location moves; the base page detector
 * returns 0 and the base wheel and move hooks are empty.
 */
using System;
using ElvaRo.Common.InternalEnums;
using System.Linq;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    //=============================================================================================================

    /// <summary>
    /// Annotation base class.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        //=========================================================================================================

        #region --  NIBs --

#pragma warning disable 1591

        //-----------------------------------------------------------------------------------------------------

        internal void MakeSelectedStateNibsDrawData(SharpDX.Vector2[] corners, ElvaRo.RenderingDefinitions.PointFloat anchorPoint, ElvaRo.RenderingDefinitions.PointFloat targetPoint, out global::ElvaRo.RenderingEngine.DrawData[] resizeNibs, out global::ElvaRo.RenderingEngine.DrawData rotateNib, out global::ElvaRo.RenderingEngine.DrawData anchorNib, out global::ElvaRo.RenderingEngine.DrawData targetNib)
        {
            // All four outputs start null. A caller therefore gets null for any nib type that is
            // turned off, or for every nib when no rendering engine is available; each later block
            // fills only its own output.
            resizeNibs = null;
            rotateNib = null;
            anchorNib = null;
            targetNib = null;

            // Without a chart or its engine there is nothing to build draw data with, so the
            // method returns with every output still null.
            if (m_chart == null || m_chart.m_rd == null)
            {
                return;
            }

            global::ElvaRo.RenderingEngine.IRenderingEngine engine = m_chart.m_rd;

            // The edge midpoints follow the corner order the whole file relies on: corners 0 and 1
            // form the top edge, 0 and 2 the left, 1 and 3 the right, and 2 and 3 the bottom. The
            // top midpoint is shared by resize slot 4 and the rotate nib.
            global::ElvaRo.RenderingDefinitions.PointFloat topCenter;
            topCenter.X = (corners[0].X + corners[1].X) / 2.0f;
            topCenter.Y = (corners[0].Y + corners[1].Y) / 2.0f;
            global::ElvaRo.RenderingDefinitions.PointFloat leftCenter;
            leftCenter.X = (corners[0].X + corners[2].X) / 2.0f;
            leftCenter.Y = (corners[0].Y + corners[2].Y) / 2.0f;
            global::ElvaRo.RenderingDefinitions.PointFloat rightCenter;
            rightCenter.X = (corners[1].X + corners[3].X) / 2.0f;
            rightCenter.Y = (corners[1].Y + corners[3].Y) / 2.0f;
            global::ElvaRo.RenderingDefinitions.PointFloat bottomCenter;
            bottomCenter.X = (corners[2].X + corners[3].X) / 2.0f;
            bottomCenter.Y = (corners[2].Y + corners[3].Y) / 2.0f;

            global::ElvaRo.RenderingDefinitions.ColorRD nibColor;
            nibColor = m_nibStyle.m_color;
            // halfColor and darkColor keep the nib style's alpha but scale the RGB channels to a
            // half and a tenth. For example, a colour of (200, 100, 50) gives (100, 50, 25) and
            // (20, 10, 5); integer division truncates, so a channel of 9 becomes 4 and 0.
            global::ElvaRo.RenderingDefinitions.ColorRD halfColor = new global::ElvaRo.RenderingDefinitions.ColorRD((Byte)m_nibStyle.m_iAlpha, (Byte)(m_nibStyle.m_color.R / 2), (Byte)(m_nibStyle.m_color.G / 2), (Byte)(m_nibStyle.m_color.B / 2));
            global::ElvaRo.RenderingDefinitions.ColorRD darkColor = new global::ElvaRo.RenderingDefinitions.ColorRD((Byte)m_nibStyle.m_iAlpha, (Byte)(m_nibStyle.m_color.R / 10), (Byte)(m_nibStyle.m_color.G / 10), (Byte)(m_nibStyle.m_color.B / 10));

            if (m_bAllowResizeByMouse)
            {
                // Slot layout is fixed: 0 to 3 hold nibs at corners[0..3], 4 the top-edge
                // midpoint, 5 right, 6 bottom and 7 left. The resize switch in InteractiveDeviceStateChanged reads the
                // same indices, so the two must be kept in step.
                resizeNibs = new global::ElvaRo.RenderingEngine.DrawData[8];

                // The engine takes PointFloat arrays, so the SharpDX corners are copied into
                // PointFloat values once and reused for the four corner nibs.
                global::ElvaRo.RenderingDefinitions.PointFloat[] cornerPoints = new global::ElvaRo.RenderingDefinitions.PointFloat[4];
                for (int i = 0; i < 4; i++)
                {
                    cornerPoints[i].X = corners[i].X;
                    cornerPoints[i].Y = corners[i].Y;
                }

                // Resize nibs are squares 7 units per side, scaled by the style's size factor; a
                // factor of 1.5 gives 10.5 by 10.5.
                float nibWidth = (float)(7.0 * m_nibStyle.m_dSizeFactor);
                float nibHeight = (float)(7.0 * m_nibStyle.m_dSizeFactor);

                // Corner nibs use the annotation angle plus 45 degrees, so they sit turned against
                // the side nibs, which use the plain angle. The colour arguments come from
                // nibColor, darkColor, transparent and halfColor.
                global::ElvaRo.RenderingDefinitions.PointShapeData cornerStyle = new global::ElvaRo.RenderingDefinitions.PointShapeData(global::ElvaRo.RenderingDefinitions.Shape.Rectangle,
                    nibWidth, nibHeight, nibColor.ToArgb(), darkColor.ToArgb(), global::ElvaRo.RenderingDefinitions.ColorRD.Transparent.ToArgb(), halfColor.ToArgb(), 1.0f, (float)m_dAngle + 45.0f, 1.0f);
                // Each corner nib is its own single-point shape list. resizeNibs[i] can then be
                // hit-tested on its own, and its index tells the drag code which corner was
                // grabbed.
                for (int i = 0; i < 4; i++)
                {
                    engine.MakeShapeListDrawData(ref resizeNibs[i],
                        new global::ElvaRo.RenderingDefinitions.PointFloat[] { cornerPoints[i] },
                        cornerStyle, false, false);
                }

                global::ElvaRo.RenderingDefinitions.PointShapeData sideStyle = new global::ElvaRo.RenderingDefinitions.PointShapeData(global::ElvaRo.RenderingDefinitions.Shape.Rectangle,
                    nibWidth, nibHeight, nibColor.ToArgb(), darkColor.ToArgb(), global::ElvaRo.RenderingDefinitions.ColorRD.Transparent.ToArgb(), halfColor.ToArgb(), 1.0f, (float)m_dAngle, 1.0f);

                // In the drag switch, slots 4 and 6 change height through halfHeight, and slots 5
                // and 7 change width through halfWidth.
                engine.MakeShapeListDrawData(ref resizeNibs[4],
                    new global::ElvaRo.RenderingDefinitions.PointFloat[] { topCenter },
                    sideStyle, false, false);
                engine.MakeShapeListDrawData(ref resizeNibs[5],
                    new global::ElvaRo.RenderingDefinitions.PointFloat[] { rightCenter },
                    sideStyle, false, false);
                engine.MakeShapeListDrawData(ref resizeNibs[6],
                    new global::ElvaRo.RenderingDefinitions.PointFloat[] { bottomCenter },
                    sideStyle, false, false);
                engine.MakeShapeListDrawData(ref resizeNibs[7],
                    new global::ElvaRo.RenderingDefinitions.PointFloat[] { leftCenter },
                    sideStyle, false, false);
            }

            // The rotate nib is a 12 by 14 flag, times the size factor, placed on the top-edge
            // midpoint, the same spot as resize slot 4. The nib detector tests resize nibs before
            // the rotate nib. A point inside both therefore counts as a resize hit, and only the
            // part of the larger flag outside the side nib selects rotation.
            if (m_bAllowRotateByMouse)
            {
                float width = (float)(12.0 * m_nibStyle.m_dSizeFactor);
                float height = (float)(14.0 * m_nibStyle.m_dSizeFactor);

                global::ElvaRo.RenderingDefinitions.PointShapeData rotateStyle = new global::ElvaRo.RenderingDefinitions.PointShapeData(global::ElvaRo.RenderingDefinitions.Shape.Flag,
                    width, height, nibColor.ToArgb(), darkColor.ToArgb(), darkColor.ToArgb(), darkColor.ToArgb(), 1.0f, (float)m_dAngle, 1.0f);
                engine.MakeShapeListDrawData(ref rotateNib,
                    new global::ElvaRo.RenderingDefinitions.PointFloat[] { topCenter },
                    rotateStyle, false, false);
            }

            // The anchor nib is a 13 by 13 circle at anchorPoint. The detector tests it before
            // every other nib, so it wins wherever it overlaps one.
            if (m_bAllowAnchorAdjustByMouse)
            {
                float width = (float)(13.0 * m_nibStyle.m_dSizeFactor);
                float height = (float)(13.0 * m_nibStyle.m_dSizeFactor);

                global::ElvaRo.RenderingDefinitions.PointShapeData anchorStyle = new global::ElvaRo.RenderingDefinitions.PointShapeData(global::ElvaRo.RenderingDefinitions.Shape.Circle,
                    width, height, nibColor.ToArgb(), darkColor.ToArgb(), global::ElvaRo.RenderingDefinitions.ColorRD.Transparent.ToArgb(), halfColor.ToArgb(), 1.0f, (float)m_dAngle, 1.0f);
                engine.MakeShapeListDrawData(ref anchorNib,
                    new global::ElvaRo.RenderingDefinitions.PointFloat[] { new global::ElvaRo.RenderingDefinitions.PointFloat(anchorPoint.X, anchorPoint.Y) },
                    anchorStyle, false, false);
            }

            // The target nib is an 11 by 11 cross at targetPoint. Where the other nibs pass the
            // annotation angle, it passes 0, so it does not turn with the annotation. It also
            // passes 3.0 rather than 1.0 as the last argument.
            if (m_bAllowTargetMoveByMouse)
            {
                float width = (float)(11.0 * m_nibStyle.m_dSizeFactor);
                float height = (float)(11.0 * m_nibStyle.m_dSizeFactor);

                global::ElvaRo.RenderingDefinitions.PointShapeData targetStyle = new global::ElvaRo.RenderingDefinitions.PointShapeData(global::ElvaRo.RenderingDefinitions.Shape.Cross,
                    width, height, nibColor.ToArgb(), darkColor.ToArgb(), global::ElvaRo.RenderingDefinitions.ColorRD.Transparent.ToArgb(), halfColor.ToArgb(), 1.0f, 0.0f, 3.0f);
                engine.MakeShapeListDrawData(ref targetNib,
                    new global::ElvaRo.RenderingDefinitions.PointFloat[] { new global::ElvaRo.RenderingDefinitions.PointFloat(targetPoint.X, targetPoint.Y) },
                    targetStyle, false, false);
            }
        }

        //-----------------------------------------------------------------------------------------------------

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus source, bool suppressCursor, bool outsideGraphMargins, bool passThrough)
        {
            // The previous hover part is kept so that a move with no button pressed can tell
            // whether the pointer crossed onto another part and request a redraw. The field itself
            // is cleared here, before the base call and the nib checks.
            MouseOverState previousOverPart = m_eMouseOverState;
            m_eMouseOverState = MouseOverState.None;

            // A hidden annotation, or one with user interaction turned off, reports the event as
            // unhandled and leaves the mouse-over state at None.
            if ((!m_bVisible) || (!m_bUserInteraction)) return false;

            if (m_chart == null)
            {
                return false;
            }
            // The pointer position comes from the chart's stored event coordinates rather than
            // from args. It is cast to int only for the sweep page lookup. The base lookup returns
            // 0 for every x; an override may return 1, or -1, which blocks every drag edit below.
            global::ElvaRo.RenderingDefinitions.Double2 mousePosition = m_chart.m_d2UserInteractiveDeviceEventCoord;

            float mouseX = (float)mousePosition.X, mouseY = (float)mousePosition.Y;
            int sweepPageIndex = DetectPositionOverSweepPageIndex((int)mouseX);

            // The base class runs first, with PositionOverStatus.Unknown in place of the given
            // source. Its result becomes the default return value, which branches below may
            // overwrite with true.
            bool handled = base.InteractiveDeviceStateChanged(args, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, suppressCursor, outsideGraphMargins, passThrough);

            // Holding Shift turns on constrained editing: 15-degree angle steps while rotating, a
            // fixed aspect ratio when a corner nib is dragged, and mirrored edges when a side nib
            // is dragged.
            bool constrain = (m_chart.getKeyboardModifiers() & global::ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
            bool primaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool anyButtonPressed = args.IsStateDown();

            // While another device button owns the interaction, the annotation claims the event
            // but does no editing. This check comes after the base call, so that call still runs.
            if (m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonOpen ||
                m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonRelease ||
                m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelected ||
                m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
            {
                return true;
            }

            // An AnnotationXY limited to the graph margins suppresses snapshots, clicks, nib
            // capture and drag edits while the pointer is outside the margins. A ButtonUp still
            // resets the nib indices and the selected state, and wheel handling is not blocked.
            bool showSuppressingVisual = false;

            var aAxisXY = this as AnnotationXY;
            if (aAxisXY != null)
            {
                if (aAxisXY.m_bLimitInsideGraphMargins)
                {
                    if (outsideGraphMargins) showSuppressingVisual = true;
                }
            }

            // On press, the current screen location and relative offset are saved. The drag
            // branches add the pointer offset to these saved values, not to the live ones, so
            // repeated move events do not add up.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown && !showSuppressingVisual)
            {
                m_pnScreenLocationOnMouseDown.X = (float)m_pnLocationScreenCoords.m_dX;
                m_pnScreenLocationOnMouseDown.Y = (float)m_pnLocationScreenCoords.m_dY;
                m_pnRelativeOffsetOnMouseDown.X = (float)m_pnLocationRelativeOffset.m_dX;
                m_pnRelativeOffsetOnMouseDown.Y = (float)m_pnLocationRelativeOffset.m_dY;
            }


            // A click over an idle or already selected annotation selects it, but only if resize,
            // rotate or anchor editing is allowed; target moving alone does not select. A click
            // during context-menu selection deselects. Both paths free the draw data so the nibs
            // are rebuilt or dropped on the next draw. Every click event returns here, so none
            // reaches the edit code below.
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked && !showSuppressingVisual)
            {
                if (m_interactionState == InteractionState.Selected || m_interactionState == UserInteractiveObject.InteractionState.IdleOver)
                {
                    if (m_bAllowResizeByMouse || m_bAllowRotateByMouse || m_bAllowAnchorAdjustByMouse)
                    {
                        m_bKeepCurrentState = true;
                        // SetCurrentValue writes the Selected dependency property without
                        // replacing its value source, so a binding on it stays in place.
                        SetCurrentValue(SelectedProperty, m_bKeepCurrentState);
                        handled = true;
                        m_bRefreshDraw = true;
                        FreeDrawData(FreeDrawDataReason.MouseEvent);
                    }
                }

                if (m_interactionState == InteractionState.ContextMenuSelecting)
                {
                    m_bKeepCurrentState = false;
                    SetCurrentValue(SelectedProperty, m_bKeepCurrentState);
                    handled = true;
                    m_bRefreshDraw = true;
                    FreeDrawData(FreeDrawDataReason.MouseEvent);
                }

                return handled;
            }

            // Entering Selecting saves everything the drag math measures against: the press point,
            // the relative offset and the anchor. For the current page it also saves the corners,
            // box size, render location, box centre and target. Later moves compare the live
            // pointer with these fixed values instead of with geometry that changes as the
            // annotation is edited.
            if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
            {
                if (!showSuppressingVisual)
                {
                    m_pnMouseDownCoord.X = mouseX;
                    m_pnMouseDownCoord.Y = mouseY;
                    m_pnRelativeOffsetOnMouseDown.Y = (float)m_pnLocationRelativeOffset.m_dY;
                    m_pnRelativeOffsetOnMouseDown.X = (float)m_pnLocationRelativeOffset.m_dX;

                    m_pnAnchorOnMouseDown.X = (float)m_pnAnchor.m_dX;
                    m_pnAnchorOnMouseDown.Y = (float)m_pnAnchor.m_dY;

                    ResetWheelState();

                    // Each sweep page keeps its own set of fields. Page 0 copies from
                    // m_bodyCorners/m_renderSizeBox0/m_pnRenderLocationCoord0/m_pnRenderBoxCenter0/m_pnRenderTargetCoord0 and page 1 from m_bodyCornersRotated/m_renderSizeBox1/m_pnRenderLocationCoord1/m_pnRenderBoxCenter1/m_pnRenderTargetCoord1.
                    // Any other index leaves both snapshots untouched.
                    if (sweepPageIndex == 0)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            m_textCorners[i] = m_bodyCorners[i];
                        }

                        m_renderSizeBoxMouseDown0 = m_renderSizeBox0;
                        m_pnRenderLocationCoordOnMouseDown0 = m_pnRenderLocationCoord0;
                        m_pnRenderBoxCenterMouseDown0 = m_pnRenderBoxCenter0;
                        m_pnTargetCoordOnMouseDown0.X = m_pnRenderTargetCoord0.X;
                        m_pnTargetCoordOnMouseDown0.Y = m_pnRenderTargetCoord0.Y;
                    }
                    else if (sweepPageIndex == 1)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            m_textCornersRotated[i] = m_bodyCornersRotated[i];
                        }

                        m_renderSizeBoxMouseDown1 = m_renderSizeBox1;
                        m_pnRenderLocationCoordOnMouseDown1 = m_pnRenderLocationCoord1;
                        m_pnRenderBoxCenterMouseDown1 = m_pnRenderBoxCenter1;
                        m_pnTargetCoordOnMouseDown1.X = m_pnRenderTargetCoord1.X;
                        m_pnTargetCoordOnMouseDown1.Y = m_pnRenderTargetCoord1.Y;
                    }
                }
            }

            // Only a selected annotation (m_bKeepCurrentState) reaches the nib editing below, and
            // from here the call returns true. corners defaults to the page-0 snapshot, so any
            // page other than 0 or 1 reads the page-0 corners.
            if (m_bKeepCurrentState)
            {
                handled = true;

                global::ElvaRo.RenderingDefinitions.PointFloat[] corners = m_textCorners;
                if (sweepPageIndex == 0)
                {
                    corners = m_textCorners;
                }
                else if (sweepPageIndex == 1)
                {
                    corners = m_textCornersRotated;
                }

                // Detect User Over from Nibs
                if (m_interactionState == UserInteractiveObject.InteractionState.Selecting && !showSuppressingVisual)
                {
                    // A press on the anchor nib enters anchor adjustment and returns at once. This
                    // skips the move and wheel handling for this event.
                    if (m_eMouseOverState == MouseOverState.AnchorNib)
                    {
                        m_eSelectedState = SelectedState.AdjustingAnchor;
                        if (!suppressCursor) SetChartCursor(MouseCursors.Hand);
                        return true;
                    }
                    else if (m_eMouseOverState == MouseOverState.ResizeNib)
                    {
                        if (!suppressCursor) SetChartCursor(MouseCursors.SizeAll);
                        HandleUserOverResizeNib();
                    }
                    else if (m_eMouseOverState == MouseOverState.RotateNib)
                    {
                        m_eSelectedState = SelectedState.Rotating;

                        // m_dAngleOnRotateStart and m_dOrigAngle both keep the angle at press. The
                        // move branch adds the pointer's swept angle to m_dOrigAngle.
                        m_dAngleOnRotateStart = m_dAngle;

                        // The pointer angle is measured around the current render location. dy is
                        // negated because screen y grows downward, so Atan2 gives the usual
                        // counter-clockwise angle. For example, location (100, 100) and pointer
                        // (110, 90) give dx 10, dy 10 and a start angle of pi/4.
                        double dx = 0.0;
                        double dy = 0.0;

                        if (sweepPageIndex == 0)
                        {
                            dx = mouseX - m_pnRenderLocationCoord0.X;
                            dy = m_pnRenderLocationCoord0.Y - mouseY;
                        }
                        else if (sweepPageIndex == 1)
                        {
                            dx = mouseX - m_pnRenderLocationCoord1.X;
                            dy = m_pnRenderLocationCoord1.Y - mouseY;
                        }

                        // The same normalise-then-Atan2 steps are repeated in the rotate move
                        // branch, so the start angle and the current angle are computed the same
                        // way.
                        double length = Math.Sqrt(dx * dx + dy * dy);
                        dx /= length;
                        dy /= length;
                        m_dAngleStart = Math.Atan2(dy, dx);

                        m_dOrigAngle = m_dAngle;

                        if (!suppressCursor) SetChartCursor(MouseCursors.Rotate);
                        m_interactionState = UserInteractiveObject.InteractionState.Rotate;
                    }
                    else if (m_eMouseOverState == MouseOverState.TargetNib)
                    {
                        // The target nib goes through a virtual hook. The base version selects
                        // MovingTarget and keeps the Selecting interaction state, while the resize
                        // hook and the rotate path switch to Resize and Rotate.
                        HandleUserOverTargetNib();
                    }
                }

                // A plain move with no button pressed ends the call early only when the hovered
                // part changed. It flags a redraw so the nibs are drawn for the new hover part;
                // otherwise the event falls through.
                if (eventType == UserInteractiveDeviceEventType.Moved)
                {
                    if (!anyButtonPressed && !showSuppressingVisual && previousOverPart != m_eMouseOverState)
                    {
                        m_bRefreshDraw = true;
                        return true;
                    }
                }

                // Edits run only while the primary button is held on a known page. Each edit reads
                // its reference points from that page's press snapshots: render location, target
                // and box centre.
                if (eventType == UserInteractiveDeviceEventType.Moved && primaryPressed && sweepPageIndex != -1 && !showSuppressingVisual)
                {
                    global::ElvaRo.RenderingDefinitions.PointFloat renderCenter = new global::ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
                    global::ElvaRo.RenderingDefinitions.PointFloat targetCenter = new global::ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
                    global::ElvaRo.RenderingDefinitions.PointFloat resizeCenter = new global::ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);

                    if (sweepPageIndex == 0)
                    {
                        renderCenter = m_pnRenderLocationCoordOnMouseDown0.ToRenderingType();
                        targetCenter = m_pnTargetCoordOnMouseDown0.ToRenderingType();
                        resizeCenter = m_pnRenderBoxCenterMouseDown0.ToRenderingType();
                    }
                    else if (sweepPageIndex == 1)
                    {
                        renderCenter = m_pnRenderLocationCoordOnMouseDown1.ToRenderingType();
                        targetCenter = m_pnTargetCoordOnMouseDown1.ToRenderingType();
                        resizeCenter = m_pnRenderBoxCenterMouseDown1.ToRenderingType();
                    }

                    if (m_eSelectedState == SelectedState.Rotating)
                    {
                        // Rotate
                        double dx = 0.0;
                        double dy = 0.0;

                        if (sweepPageIndex == 0)
                        {
                            dx = mouseX - m_pnRenderLocationCoord0.X;
                            dy = m_pnRenderLocationCoord0.Y - mouseY;
                        }
                        else if (sweepPageIndex == 1)
                        {
                            dx = mouseX - m_pnRenderLocationCoord1.X;
                            dy = m_pnRenderLocationCoord1.Y - mouseY;
                        }

                        double length = Math.Sqrt(dx * dx + dy * dy);

                        dx /= length;
                        dy /= length;

                        // The new angle is the angle at press plus the pointer's swept angle in
                        // degrees. Continuing the example, moving from (110, 90) to (100, 90)
                        // around (100, 100) gives Atan2(10, 0) = pi/2, a delta of 45 degrees, so
                        // an angle of 10 becomes 55.
                        double angleDelta = Math.Atan2(dy, dx) - m_dAngleStart;

                        m_dAngle = m_dOrigAngle + MathRoutines.RadiansAsDegrees(angleDelta);


                        // C# % keeps the sign of the dividend, so the angle stays strictly between
                        // -360 and 360; for example 370 becomes 10.
                        m_dAngle = m_dAngle % 360;

                        // Snapping picks the nearer multiple of 15. For 37 the steps are 30 and
                        // 45, and 37 snaps to 30; 38 snaps to 45. An exact tie such as 37.5 goes
                        // to the lower step, because the comparison is strict.
                        if (constrain)
                        {
                            double upperStep = m_dAngle - m_dAngle % 15 + 15.0;
                            double lowerStep = m_dAngle - m_dAngle % 15;
                            if (Math.Abs(m_dAngle - upperStep) < Math.Abs(m_dAngle - lowerStep))
                            {
                                m_dAngle = upperStep;
                            }
                            else
                            {
                                m_dAngle = lowerStep;
                            }
                        }

                        // The angle is pushed into RotateAngleProperty before the event fires, so
                        // a RotatedByUser handler sees the same value in NewAngle and on the
                        // property.
                        SetCurrentValue(RotateAngleProperty, m_dAngle);

                        bool cancelRendering = false;

                        uint modifiedSettings = 0;
                        // A handler may set CancelRendering, which adds the value 32768 to the
                        // flags passed to ChildPropertyChanged. Every edit branch here uses that
                        // same value on cancel. ChildPropertyChanged is called whether or not a
                        // handler is attached.
                        if (RotatedByUser != null)
                        {
                            RotatedByUserEventArgs eas = new RotatedByUserEventArgs();
                            eas.Annotation = this;
                            eas.CancelRendering = cancelRendering;
                            eas.NewAngle = m_dAngle;
                            RotatedByUser(this, eas);
                            cancelRendering = eas.CancelRendering;
                        }
                        if (cancelRendering)
                        {
                            modifiedSettings |= 32768u;
                        }
                        ChildPropertyChanged(this, this, modifiedSettings, "");
                    }
                    else if ((m_eSelectedState == SelectedState.Resizing) && (m_iDraggedNibIndex >= 0) && sweepPageIndex != -1)
                    {
                        // This branch runs only when a resize nib was captured at press (m_iDraggedNibIndex >=
                        // 0). Each delta stays 0 unless the chosen case sets it.
                        float left = 0.0f, right = 0.0f, top = 0.0f, bottom = 0.0f;

                        // The half sizes come from the box size saved at press, not the live size,
                        // so every delta in one drag is measured against the shape at its start.
                        float halfWidth = 0.0f, halfHeight = 0.0f;
                        if (sweepPageIndex == 0)
                        {
                            halfWidth = m_renderSizeBoxMouseDown0.Width * 0.5f;
                            halfHeight = m_renderSizeBoxMouseDown0.Height * 0.5f;
                        }
                        else if (sweepPageIndex == 1)
                        {
                            halfWidth = m_renderSizeBoxMouseDown1.Width * 0.5f;
                            halfHeight = m_renderSizeBoxMouseDown1.Height * 0.5f;
                        }

                        // Each corner nib changes its two adjacent edges, and each side nib
                        // changes its own edge. With Shift on a corner, one diagonal delta is
                        // split in the box's proportions. An 80 by 60 box has half sizes 40 and 30
                        // and a half diagonal of 50, so a delta of 10 gives 6 to the vertical edge
                        // and 8 to the horizontal one, the same 3:4 ratio as the half sizes.
                        switch (m_iDraggedNibIndex)
                        {
                            case 0:
                                if (constrain)
                                {
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float diagonalDelta = CalcDiagonalDeltaFromCornerToCurrentMousePosition(corners[0], mouseX, mouseY, halfDiagonal, resizeCenter);

                                    top = diagonalDelta * halfHeight / halfDiagonal;
                                    left = halfWidth * diagonalDelta / halfDiagonal;
                                }
                                else
                                {
                                    // Without Shift, corner 0 moves the top edge (corners 0 to 1,
                                    // scaled by halfHeight) and the left edge (corners 0 to 2,
                                    // scaled by halfWidth) independently. Corners 1 to 3 follow
                                    // the same pattern with their own edges.
                                    top = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[0], corners[1], mouseX, mouseY, halfHeight, resizeCenter);
                                    left = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[0], corners[2], mouseX, mouseY, halfWidth, resizeCenter);
                                }
                                break;

                            case 1:
                                if (constrain)
                                {
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float diagonalDelta = CalcDiagonalDeltaFromCornerToCurrentMousePosition(corners[1], mouseX, mouseY, halfDiagonal, resizeCenter);

                                    top = diagonalDelta * halfHeight / halfDiagonal;
                                    right = halfWidth * diagonalDelta / halfDiagonal;
                                }
                                else
                                {
                                    top = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[0], corners[1], mouseX, mouseY, halfHeight, resizeCenter);
                                    right = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[1], corners[3], mouseX, mouseY, halfWidth, resizeCenter);
                                }
                                break;

                            case 2:
                                if (constrain)
                                {
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float diagonalDelta = CalcDiagonalDeltaFromCornerToCurrentMousePosition(corners[2], mouseX, mouseY, halfDiagonal, resizeCenter);

                                    bottom = diagonalDelta * halfHeight / halfDiagonal;
                                    left = halfWidth * diagonalDelta / halfDiagonal;
                                }
                                else
                                {
                                    bottom = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[2], corners[3], mouseX, mouseY, halfHeight, resizeCenter);
                                    left = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[0], corners[2], mouseX, mouseY, halfWidth, resizeCenter);
                                }
                                break;

                            case 3:
                                if (constrain)
                                {
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float diagonalDelta = CalcDiagonalDeltaFromCornerToCurrentMousePosition(corners[3], mouseX, mouseY, halfDiagonal, resizeCenter);

                                    bottom = diagonalDelta * halfHeight / halfDiagonal;
                                    right = halfWidth * diagonalDelta / halfDiagonal;
                                }
                                else
                                {
                                    bottom = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[2], corners[3], mouseX, mouseY, halfHeight, resizeCenter);
                                    right = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[1], corners[3], mouseX, mouseY, halfWidth, resizeCenter);
                                }
                                break;

                            case 4:
                                // With Shift, a side nib copies its delta to the opposite edge, so
                                // both sides move by the same amount.
                                top = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[0], corners[1], mouseX, mouseY, halfHeight, resizeCenter);
                                if (constrain) bottom = top;
                                break;

                            case 5:
                                right = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[1], corners[3], mouseX, mouseY, halfWidth, resizeCenter);
                                if (constrain) left = right;
                                break;

                            case 6:
                                bottom = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[2], corners[3], mouseX, mouseY, halfHeight, resizeCenter);
                                if (constrain) top = bottom;
                                break;

                            case 7:
                                left = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(corners[0], corners[2], mouseX, mouseY, halfWidth, resizeCenter);
                                if (constrain) right = left;
                                break;
                        }

                        // The deltas go to angpy together with the page's saved corners, box size,
                        // box centre and render location, with true as the last argument; the
                        // move-by-drag path below passes false.
                        if (sweepPageIndex == 0)
                            angpy(m_pnRenderLocationCoordOnMouseDown0, m_textCorners.ToChartType(), m_renderSizeBoxMouseDown0, m_pnRenderBoxCenterMouseDown0, m_pnRenderLocationCoordOnMouseDown0,
                                top, right, bottom, left, true);
                        else if (sweepPageIndex == 1)
                            angpy(m_pnRenderLocationCoordOnMouseDown1, m_textCornersRotated.ToChartType(), m_renderSizeBoxMouseDown1, m_pnRenderBoxCenterMouseDown1, m_pnRenderLocationCoordOnMouseDown1,
                                top, right, bottom, left, true);
                    }
                    else if ((m_eSelectedState == SelectedState.AdjustingAnchor) && sweepPageIndex != -1)
                    {
                        // Anchor adjustment first removes the offset between the press point and
                        // the render location at press. pointerX and pointerY are then where that
                        // location would be if it followed the pointer. That point is projected
                        // onto the bottom edge (corner 2 to 3) and the left edge (corner 2 to 0),
                        // both measured from corner 2.
                        SharpDX.Vector2 downOffset;
                        downOffset.X = m_pnMouseDownCoord.X - renderCenter.X;
                        downOffset.Y = m_pnMouseDownCoord.Y - renderCenter.Y;

                        float pointerX = mouseX - downOffset.X;
                        float pointerY = mouseY - downOffset.Y;

                        SharpDX.Vector2 horizontalEdge;
                        horizontalEdge.X = corners[3].X - corners[2].X;
                        horizontalEdge.Y = corners[3].Y - corners[2].Y;

                        SharpDX.Vector2 verticalEdge;
                        verticalEdge.X = corners[0].X - corners[2].X;
                        verticalEdge.Y = corners[0].Y - corners[2].Y;

                        SharpDX.Vector2 fromCorner;
                        fromCorner.X = pointerX - corners[2].X;
                        fromCorner.Y = pointerY - corners[2].Y;

                        float anchorX = Tools2D.CalculateScalarVectorProjection(fromCorner, horizontalEdge);
                        float anchorY = Tools2D.CalculateScalarVectorProjection(fromCorner, verticalEdge);
                        m_pnAnchor.m_dX = anchorX;
                        // The vertical projection runs upward from corner 2, so it is flipped with
                        // 1 minus the value to measure from the top. If the projections came out
                        // 0.25 and 0.75, the anchor would be (0.25, 0.25). In this file,
                        // UpdateDPValues follows every write to these point fields.
                        m_pnAnchor.m_dY = 1.0 - anchorY;
                        m_pnAnchor.UpdateDPValues();

                        // With secondary dragging set to Anchor or AnchorAndTarget, the location
                        // also follows the pointer. In screen coordinates the new location is the
                        // location at press plus the pointer's travel: a press at (200, 150), a
                        // pointer now at (215, 140) and a saved location of (50, 60) give (65,
                        // 50).
                        if (m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Anchor || m_bAllowSecondaryDragging == MultipleMouseMoveObjects.AnchorAndTarget)
                        {
                            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                            {
                                MoveValueLocationByUser(mouseX, mouseY, new PointFloat(renderCenter.X, renderCenter.Y));
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                            {
                                m_pnLocationScreenCoords.m_dX = m_pnScreenLocationOnMouseDown.X + (mouseX - m_pnMouseDownCoord.X);
                                m_pnLocationScreenCoords.m_dY = m_pnScreenLocationOnMouseDown.Y + (mouseY - m_pnMouseDownCoord.Y);
                                m_pnLocationScreenCoords.UpdateDPValues();
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                            {
                                m_pnLocationRelativeOffset.m_dX = m_pnRelativeOffsetOnMouseDown.X + (mouseX - m_pnMouseDownCoord.X);
                                m_pnLocationRelativeOffset.m_dY = m_pnRelativeOffsetOnMouseDown.Y + (mouseY - m_pnMouseDownCoord.Y);
                                m_pnLocationRelativeOffset.UpdateDPValues();
                            }
                        }

                        uint modifiedSettings = 0;
                        bool cancelRendering = false;
                        if (AnchorAdjustedByUser != null)
                        {
                            AnchorAdjustedByUserEventArgs eas = new AnchorAdjustedByUserEventArgs();
                            eas.Annotation = this;
                            eas.CancelRendering = cancelRendering;
                            eas.NewAnchor = new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY);
                            // OldAnchor comes from the snapshot taken when Selecting began, so it
                            // stays the same for every move of one drag.
                            eas.OldAnchor = new PointFloat(m_pnAnchorOnMouseDown.X, m_pnAnchorOnMouseDown.Y);
                            AnchorAdjustedByUser(this, eas);
                            cancelRendering = eas.CancelRendering;
                        }
                        if (cancelRendering)
                        {
                            modifiedSettings |= 32768u;
                        }
                        ChildPropertyChanged(this, this, modifiedSettings, "");
                    }
                    else if (m_eSelectedState == SelectedState.MovingTarget && sweepPageIndex != -1)
                    {
                        // Move target.
                        PointFloat offset;
                        // The offset between the press point and the target's render position at
                        // press is passed to the virtual hook; the base hook does nothing with it.
                        offset.X = m_pnMouseDownCoord.X - targetCenter.X;
                        offset.Y = m_pnMouseDownCoord.Y - targetCenter.Y;
                        MoveTargetLocationByUser(mouseX, mouseY, offset);

                        uint modifiedSettings = 0;
                        bool cancelRendering = false;
                        // RaiseTargetChangedByUserEvent takes the cancel flag by ref and may set
                        // it.
                        RaiseTargetChangedByUserEvent(ref cancelRendering);
                        if (cancelRendering)
                        {
                            modifiedSettings |= 32768u;
                        }
                        ChildPropertyChanged(this, this, modifiedSettings, "");
                    }
                }

                // Wheel input is forwarded only for a selected annotation in IdleOver or Release,
                // with the delta cast to int.
                int wheelDelta = (int)args.Delta;

                if (m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                    m_interactionState == UserInteractiveObject.InteractionState.Release)
                {
                    HandleWheelStateChanged(wheelDelta, eventType);
                }
            }

            // Releasing a button clears both nib indices and returns the edit mode to Idle. A
            // selected annotation returns here, so the drag-move code below never runs on a
            // release.
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                m_iHoveredNibIndex = m_iDraggedNibIndex = -1;

                m_eSelectedState = SelectedState.Idle;

                if (m_bKeepCurrentState) return handled;
            }

            // Whole-annotation dragging runs only when no nib edit is active (Idle or Moving), so
            // a drag that began on a nib does not also move the body.
            if (m_interactionState == UserInteractiveObject.InteractionState.Drag && !showSuppressingVisual)
            {
                if (m_eSelectedState == SelectedState.Idle || m_eSelectedState == SelectedState.Moving)
                {
                    m_eSelectedState = SelectedState.Moving;
                    handled = true;

                    // An AnnotationXY sized by axis value boundaries is moved by giving angpy
                    // equal and opposite edge deltas built from the pointer offset. An offset of
                    // (5, -3) becomes top 3, right 5, bottom -3 and left -5, with false as the
                    // last argument.
                    bool resizeByAxisBoundaries = false;
                    if (m_bAllowDragging == true)
                    {
                        if (aAxisXY != null)
                        {
                            if (aAxisXY.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                            {
                                resizeByAxisBoundaries = true;
                            }
                        }

                        if (resizeByAxisBoundaries)
                        {
                            if (sweepPageIndex == 0)
                                angpy(m_pnRenderLocationCoordOnMouseDown0, m_textCorners.ToChartType(), m_renderSizeBoxMouseDown0, m_pnRenderBoxCenterMouseDown0, m_pnRenderLocationCoordOnMouseDown0,
                                    -m_iMouseMoveOffsetFromDownY, m_iMouseMoveOffsetFromDownX, m_iMouseMoveOffsetFromDownY, -m_iMouseMoveOffsetFromDownX, false);
                            else if (sweepPageIndex == 1)
                                angpy(m_pnRenderLocationCoordOnMouseDown1, m_textCornersRotated.ToChartType(), m_renderSizeBoxMouseDown1, m_pnRenderBoxCenterMouseDown1, m_pnRenderLocationCoordOnMouseDown1,
                                    -m_iMouseMoveOffsetFromDownY, m_iMouseMoveOffsetFromDownX, m_iMouseMoveOffsetFromDownY, -m_iMouseMoveOffsetFromDownX, false);
                        }
                        else
                        {
                            // Otherwise the location is updated in its own coordinate system. Axis
                            // values go through the virtual hook for the page. Screen and relative
                            // coordinates become the value saved at press plus
                            // m_iMouseMoveOffsetFromDownX and m_iMouseMoveOffsetFromDownY.
                            bool cancellingVisual = false;
                            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                            {
                                AdjustLocationAxisValueByUser(sweepPageIndex);// use the screen coordinate changes and adjust the location.

                                RaiseLocationAxisValuesChangedByUserEvent(ref cancellingVisual);
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                            {
                                // For example, a saved screen location of (50, 60) and an offset
                                // of (12, -4) give (62, 56).
                                m_pnLocationScreenCoords.m_dX = m_iMouseMoveOffsetFromDownX + m_pnScreenLocationOnMouseDown.X;
                                m_pnLocationScreenCoords.m_dY = m_iMouseMoveOffsetFromDownY + m_pnScreenLocationOnMouseDown.Y;
                                m_pnLocationScreenCoords.UpdateDPValues();

                                if (LocationScreenCoordinatesChangedByUser != null)
                                {
                                    LocationScreenCoordinatesChangedByUserEventArgs eventArgs = new LocationScreenCoordinatesChangedByUserEventArgs();
                                    eventArgs.Annotation = this;
                                    eventArgs.CancelRendering = cancellingVisual;

                                    eventArgs.X = (float)m_pnLocationScreenCoords.m_dX;
                                    eventArgs.Y = (float)m_pnLocationScreenCoords.m_dY;
                                    LocationScreenCoordinatesChangedByUser(this, eventArgs);

                                    cancellingVisual = eventArgs.CancelRendering;
                                }
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                            {
                                m_pnLocationRelativeOffset.m_dY = m_iMouseMoveOffsetFromDownY + m_pnRelativeOffsetOnMouseDown.Y;
                                m_pnLocationRelativeOffset.m_dX = m_iMouseMoveOffsetFromDownX + m_pnRelativeOffsetOnMouseDown.X;
                                m_pnLocationRelativeOffset.UpdateDPValues();

                                if (LocationRelativeOffsetChangedByUser != null)
                                {
                                    LocationRelativeOffsetChangedByUserEventArgs eventArgs = new LocationRelativeOffsetChangedByUserEventArgs();
                                    eventArgs.Annotation = this;
                                    eventArgs.CancelRendering = cancellingVisual;
                                    eventArgs.X = (float)m_pnLocationRelativeOffset.m_dX;
                                    eventArgs.Y = (float)m_pnLocationRelativeOffset.m_dY;
                                    LocationRelativeOffsetChangedByUser(this, eventArgs);

                                    cancellingVisual = eventArgs.CancelRendering;
                                }
                            }

                            // Whichever event ran may have set the cancel flag, which turns into
                            // the value 32768 for ChildPropertyChanged; the call is made even when
                            // no handler is attached.
                            uint cancelledModifiedSettings = 0;
                            if (cancellingVisual == true)
                            {
                                cancelledModifiedSettings |= 32768u;
                            }
                            ChildPropertyChanged(this, this, cancelledModifiedSettings, "");
                        }
                    }
                }
            }

            // This returns the base result unless a branch above set handled.
            return handled;
        }

        //-----------------------------------------------------------------------------------------------------

        /// <summary>
        /// Override to allow setting or adjust by custom logic.
        /// </summary>
        public override void SetProperCursor()
        {
            // The cursor is chosen by priority. A whole-body drag shows the hand even over a nib.
            // Resize states, or hovering an allowed resize nib, show the size cursor, and rotation
            // shows the rotate cursor. Anchor adjustment while Selected shows the hand. A later
            // resize-nib check repeats without the allow flag, and a selected, non-idle annotation
            // otherwise shows the hand.
            if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else if (m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                m_eSelectedState == SelectedState.Resizing || (m_bAllowResizeByMouse && m_eMouseOverState == MouseOverState.ResizeNib))
            {
                SetChartCursor(MouseCursors.SizeAll);
            }
            else if (m_interactionState == UserInteractiveObject.InteractionState.Rotate ||
                m_eSelectedState == SelectedState.Rotating || (m_bAllowRotateByMouse && m_eMouseOverState == MouseOverState.RotateNib))
            {
                SetChartCursor(MouseCursors.Rotate);
            }
            else if (m_interactionState == UserInteractiveObject.InteractionState.Selected && m_eSelectedState == SelectedState.AdjustingAnchor)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else if ((m_eMouseOverState == MouseOverState.ResizeNib) || (m_eSelectedState == SelectedState.Resizing && m_iHoveredNibIndex >= 0))
            {
                SetChartCursor(MouseCursors.SizeAll);
            }
            else if ((m_bKeepCurrentState && (m_interactionState != UserInteractiveObject.InteractionState.Idle)))
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }

        }

        /// <summary>
        /// Detects the position which is onto over the sweep page index.
        /// </summary>
        protected virtual int DetectPositionOverSweepPageIndex(int x)
        {
            // The base version maps every x to page 0. InteractiveDeviceStateChanged treats 0 and
            // 1 as pages and -1 as no page.
            return 0;
        }

        /// <summary>
        /// resets the wheel state.
        /// </summary>
        protected virtual void ResetWheelState()
        {
        }

        /// <summary>
        /// Adjusts the location corresponding to the Axis Value by a user.
        /// </summary>
        protected virtual void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
        }

        /// <summary>
        /// Handle the wheel state changed with an event type
        /// </summary>
        protected virtual void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
        }

        /// <summary>
        /// Moves the target location by user.
        /// </summary>
        protected virtual void MoveTargetLocationByUser(float x, float y,
            PointFloat buttonDownFromTargetRenderCenter)
        {
        }

        /// <summary>
        /// Moves the value location by user.
        /// </summary>
        protected virtual void MoveValueLocationByUser(float x, float y,
            PointFloat pnRenderLocationCoordOnButtonDown)
        {
        }

        /// <summary>
        /// Handles user is over to Resize-Nib.
        /// </summary>
        protected virtual void HandleUserOverResizeNib()
        {
            // Overrides that replace this must still set a mode and a state, or the resize branch
            // in InteractiveDeviceStateChanged will not run.
            m_eSelectedState = SelectedState.Resizing;
            m_interactionState = UserInteractiveObject.InteractionState.Resize;
        }

        /// <summary>
        /// Invokes the button down event.
        /// </summary>
        internal void InvokeMouseDown()
        {
            // Internal entry point that forwards to the inherited InvokeButtonDownEvent.
            InvokeButtonDownEvent();
        }

        /// <summary>
        /// Handles user is over to Target-Nib.
        /// </summary>
        protected virtual void HandleUserOverTargetNib()
        {
            m_eSelectedState = SelectedState.MovingTarget;
            m_interactionState = UserInteractiveObject.InteractionState.Selecting;
        }

        //-----------------------------------------------------------------------------------------------------

        private void DetectNibUnderCoordinates(float x, float y, int sweepPageIndex)
        {
            // A page of -1 leaves the mouse-over state as the caller set it. The page-0 draw data
            // are used for every other index except 1.
            if (sweepPageIndex == -1) return;

            global::ElvaRo.RenderingEngine.DrawData anchorNib = m_ddSelectedStateAnchorNib0;
            global::ElvaRo.RenderingEngine.DrawData[] resizeNibs = m_aSelectedStateResizeNibsDD0;
            global::ElvaRo.RenderingEngine.DrawData rotateNib = m_ddSelectedStateRotationNib0;
            global::ElvaRo.RenderingEngine.DrawData targetNib = m_ddSelectedStateTargetNib0;

            if (sweepPageIndex == 1)
            {
                anchorNib = m_ddSelectedStateAnchorNib1;
                resizeNibs = m_aSelectedStateResizeNibsDD1;
                rotateNib = m_ddSelectedStateRotationNib1;
                targetNib = m_ddSelectedStateTargetNib1;
            }

            // The engine check comes after the page choice and forces the state to None when there
            // is no engine to hit-test with.
            if (m_chart == null || m_chart.m_rd == null)
            {
                m_eMouseOverState = MouseOverState.None;
                return;
            }

            global::ElvaRo.RenderingEngine.IRenderingEngine engine = m_chart.m_rd;

            // Hit tests run in a fixed priority: anchor, resize nibs, rotate, then target; the
            // first hit sets the state and returns. If nothing is hit, m_eMouseOverState is left
            // unchanged.
            if (engine.IsMouseOverDrawData(anchorNib, x, y))
            {
                m_eMouseOverState = MouseOverState.AnchorNib;
                return;
            }

            if (resizeNibs != null)
            {
                // Resize nibs are scanned from slot 7 down to 0, so a side nib beats a corner nib
                // that overlaps it.
                for (int i = resizeNibs.Length - 1; i >= 0; i--)
                {
                    if (engine.IsMouseOverDrawData(resizeNibs[i], x, y))
                    {
                        m_iHoveredNibIndex = i;
                        // m_iHoveredNibIndex follows whichever resize nib is hovered. m_iDraggedNibIndex is written only on
                        // a button press, so the nib grabbed at press stays the one being resized
                        // while the pointer wanders during the drag.
                        if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                        {
                            m_iDraggedNibIndex = i;
                        }
                        m_eMouseOverState = MouseOverState.ResizeNib;
                        return;
                    }
                }
            }

            if (engine.IsMouseOverDrawData(rotateNib, x, y))
            {
                m_eMouseOverState = MouseOverState.RotateNib;
                return;
            }
            // The target test is the last one, so it needs no return.
            if (engine.IsMouseOverDrawData(targetNib, x, y))
            {
                m_eMouseOverState = MouseOverState.TargetNib;
            }
        }

        /// <summary>
        /// Returns m_reGDI by default and m_rd when useGdi is false, or null when there is no
        /// chart.
        /// </summary>
        private global::ElvaRo.RenderingEngine.IRenderingEngine GetRenderingEngine(Boolean useGdi = true)
        {
            if (m_chart == null)
            {
                return null;
            }

            if (useGdi)
            {
                return m_chart.m_reGDI;
            }
            else
            {
                return m_chart.m_rd;
            }
        }

        /// <summary>
        /// edgeCenter is the midpoint of the grabbed edge in the press snapshot, and center is the
        /// box centre at press. Subtracting the grab offset from the pointer gives, in moved, where
        /// the edge midpoint would be if it followed the pointer, relative to center.
        /// </summary>
        private float CalcDeltaFromCenterOfEdgeToCurrentMousePosition(global::ElvaRo.RenderingDefinitions.PointFloat edgeStart, global::ElvaRo.RenderingDefinitions.PointFloat edgeEnd, float x, float y, float halfSize,
            global::ElvaRo.RenderingDefinitions.PointFloat center)
        {
            global::ElvaRo.RenderingDefinitions.PointFloat edgeCenter;
            edgeCenter.X = (edgeStart.X + edgeEnd.X) / 2.0f;
            edgeCenter.Y = (edgeStart.Y + edgeEnd.Y) / 2.0f;

            SharpDX.Vector2 downOffset;
            downOffset.X = m_pnMouseDownCoord.X - edgeCenter.X;
            downOffset.Y = m_pnMouseDownCoord.Y - edgeCenter.Y;

            SharpDX.Vector2 edgeDirection;
            edgeDirection.X = edgeCenter.X - center.X;
            edgeDirection.Y = edgeCenter.Y - center.Y;

            SharpDX.Vector2 pointer;
            pointer.X = x - center.X;
            pointer.Y = y - center.Y;

            SharpDX.Vector2 moved;
            moved.X = pointer.X - downOffset.X;
            moved.Y = pointer.Y - downOffset.Y;

            // The scalar projection of moved onto the centre-to-edge direction, minus 1, is scaled
            // by halfSize. A projection of 1 gives a delta of 0, and a projection of 1.25 with
            // halfSize 30 gives 7.5.
            float projection = Tools2D.CalculateScalarVectorProjection(moved, edgeDirection);
            return halfSize * (projection - 1);
        }

        /// <summary>
        /// This uses the same scheme as the edge version, but is measured from a corner along the
        /// centre-to-corner diagonal and scaled by halfDiagonal. The caller splits the result into
        /// two edge deltas.
        /// </summary>
        private float CalcDiagonalDeltaFromCornerToCurrentMousePosition(global::ElvaRo.RenderingDefinitions.PointFloat corner, float x, float y, float halfDiagonal, global::ElvaRo.RenderingDefinitions.PointFloat center)
        {
            SharpDX.Vector2 downOffset;
            downOffset.X = m_pnMouseDownCoord.X - corner.X;
            downOffset.Y = m_pnMouseDownCoord.Y - corner.Y;

            SharpDX.Vector2 cornerDirection;
            cornerDirection.X = corner.X - center.X;
            cornerDirection.Y = corner.Y - center.Y;

            SharpDX.Vector2 pointer;
            pointer.X = x - center.X;
            pointer.Y = y - center.Y;

            SharpDX.Vector2 moved;
            moved.X = pointer.X - downOffset.X;
            moved.Y = pointer.Y - downOffset.Y;

            float projection = Tools2D.CalculateScalarVectorProjection(moved, cornerDirection);
            return halfDiagonal * (projection - 1);
        }

        //-----------------------------------------------------------------------------------------------------

        /// <summary>
        /// Returns true if the given position is over this element or not.
        /// </summary>
        /// <param name="x">x-coordinate in pixels.</param>
        /// <param name="y">y-coordinate in pixels.</param>
        /// <param name="useDIP">Specify whether the coordinates are given in DIP.</param>
        /// <returns>True, if the given position is over this element.</returns>
        public override bool IsPositionOver(int x, int y, Boolean useDIP = false)
        {
            // The mouse-over state is reset first. On a true result it is left as the part that
            // was hit, and on false it ends as None.
            m_eMouseOverState = MouseOverState.None;

            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            // DIP coordinates are converted to pixels before any hit test.
            if (useDIP == true)
            {
                ConvertDIPsToPixels(ref x, ref y);
            }

            // Without an X axis the page is 0. Negative page values are raised to 0, so nib
            // detection from here always gets a page.
            int sweepPageIndex = (m_axisX != null) ? m_axisX.muddp(x) : 0;
            if (sweepPageIndex < 0) sweepPageIndex = 0;

            DetectNibUnderCoordinates(x, y, sweepPageIndex);
            // A nib hit returns true at once and keeps the nib kind in m_eMouseOverState.
            if (m_eMouseOverState != MouseOverState.None) return true;

            //======================================

            m_eMouseOverState = MouseOverState.Annotation;

            // The state has already been set to Annotation ahead of the body tests; it is reset to
            // None if none of them hit.
            global::ElvaRo.RenderingEngine.DrawData[] elements = null;
            PointFloat firstPosition, secondPosition;
            // On page 0, the page-0 draw data are tested when any of its five parts exist; if all
            // five are null, the page-1 set is used instead. Any other page uses the page-1 set
            // and text positions.
            if (sweepPageIndex == 0)
            {
                if (m_ddFillStencil0 != null || m_ddBorder0 != null || m_ddArrowLineDrawData0 != null || m_ddArrowBeginTip0 != null ||
                    m_ddArrowEndTip0 != null)
                {
                    elements = new global::ElvaRo.RenderingEngine.DrawData[5]
                    {
                        m_ddFillStencil0, m_ddBorder0, m_ddArrowLineDrawData0, m_ddArrowBeginTip0, m_ddArrowEndTip0
                    };
                }
                else
                {
                    elements = new global::ElvaRo.RenderingEngine.DrawData[5]
                    {
                        m_ddFillStencil1, m_ddBorder1, m_ddArrowLineDrawData1, m_ddArrowBeginTip1, m_ddArrowEndTip1
                    };
                }

                // The page's text location and text anchor place the rotated text rectangle tested
                // below.
                firstPosition = new PointFloat(m_pnTextLocation0.X, m_pnTextLocation0.Y);
                secondPosition = new PointFloat(m_pnTextAnchor0.X, m_pnTextAnchor0.Y);
            }
            else
            {
                elements = new global::ElvaRo.RenderingEngine.DrawData[5]
                {
                    m_ddFillStencil1, m_ddBorder1, m_ddArrowLineDrawData1, m_ddArrowBeginTip1, m_ddArrowEndTip1
                };

                firstPosition = new PointFloat(m_pnTextLocation1.X, m_pnTextLocation1.Y);
                secondPosition = new PointFloat(m_pnTextAnchor1.X, m_pnTextAnchor1.Y);
            }

            // Fill stencil, border, arrow line and both arrow tips are tested in that order, and
            // any hit ends the search.
            for (int i = 0; i < elements.Length; i++)
            {
                if (m_chart.m_rd.IsMouseOverDrawData(elements[i], x, y))
                {
                    return true;
                }
            }

            // The text box test applies only to an AnnotationXY with visible text. The point is
            // checked against m_rectText's size, rotated by m_dAngle.
            if (m_textStyle.m_bVisible == true)
            {
               if (this is AnnotationXY &&
                    Tools2D.CheckIfPointIsInsideRotatedRect(
                       new PointFloat(x, y), firstPosition, secondPosition,
                   new SizeFloat(m_rectText.Width, m_rectText.Height), m_dAngle))
                {
                    return true;
                }
            }

            // Nothing was hit, so the tentative Annotation state is undone.
            m_eMouseOverState = MouseOverState.None;
            return false;
        }

#pragma warning restore 1591

        #endregion
    }
}
