/*
 * Implements pointer hit-testing, cursor choice, resize-drag geometry, child ownership,
 * text-driven auto-sizing and WPF dependency-property callbacks for the annotation base class.
 * IsPositionOver converts the point to pixels, picks a sweep page and calls
 * DetectNibUnderCoordinates; together they leave the result in m_eMouseOverState, which
 * SetProperCursor later reads along with m_interactionState and m_eSelectedState. The resize
 * helpers measure a drag against the box center and the press point held in m_pnMouseDownCoord.
 * Each property-changed callback returns early when the new value equals the stored field;
 * otherwise it stores the value, directly or through a setter, and calls InvalidateChart.
 * Validation and coercion callbacks keep numeric values in range and force rotation off for
 * AnnotationXY instances sized by AxisValuesBoundaries.
 */
using ElvaRo;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using SharpDX;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using static ElvaRo.WPF.BindableCharting.Annotations.AnnotationBase;
using LineStyle = ElvaRo.WPF.BindableCharting.LineStyle;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using ArrowStyle = ElvaRo.RenderingDefinitions.ArrowStyle;
    /// <summary>
    /// An abstract base class for annotations in the context of data visualization.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        #region Public clone and convert methods
        /// <summary>
        /// Assigns the cursor shape that is most appropriate for the given interaction state and mouse position.
        /// </summary>
        public override void SetProperCursor()
        {
            // The branches are checked in priority order and the first match decides: an active
            // drag beats resizing, resizing beats rotating, and so on down to the default. A
            // hovered resize or rotation nib gets its special cursor here only when
            // m_bAllowResizeByMouse or m_bAllowRotateByMouse is set.
            if (m_interactionState == InteractionState.Drag)
            {
                this.SetChartCursor(MouseCursors.Hand);
                return;
            }
            else if (m_interactionState == InteractionState.Resize || (m_eSelectedState == SelectedState.Resizing) || (m_bAllowResizeByMouse && (MouseOverState.ResizeNib == m_eMouseOverState)))
            {
                // Reached during an active resize, in the Resizing selected state, or when
                // hovering a resize nib while resizing by mouse is allowed.
                this.SetChartCursor(MouseCursors.SizeAll);
                return;
            }
            else if (m_interactionState == InteractionState.Rotate || (m_eSelectedState == SelectedState.Rotating) || (m_bAllowRotateByMouse && (MouseOverState.RotateNib == m_eMouseOverState)))
            {
                // Reached during an active rotation, in the Rotating selected state, or when
                // hovering the rotation nib while rotating by mouse is allowed.
                this.SetChartCursor(MouseCursors.Rotate);
                return;
            }
            else if (m_interactionState == InteractionState.Selected && m_eSelectedState == SelectedState.AdjustingAnchor)
            {
                // Moving the anchor of a selected annotation uses the same hand cursor as
                // dragging.
                this.SetChartCursor(MouseCursors.Hand);
                return;
            }
            //Target nib?
            else if ((MouseOverState.ResizeNib == m_eMouseOverState) || (m_eSelectedState == SelectedState.Resizing && m_iMouseOverResizeNibIndex >= 0))
            {
                // The Resizing half of this condition is already caught by the resize branch
                // above, so this branch is reached only by hovering a resize nib while
                // m_bAllowResizeByMouse is false; the size cursor is still shown in that case.
                this.SetChartCursor(MouseCursors.SizeAll);
            }
            else if (m_bSelected && m_interactionState != InteractionState.None)
            {
                // A selected annotation in any other interaction state except None, such as
                // Selecting, gets the hand cursor.
                this.SetChartCursor(MouseCursors.Hand);
            }
            else
            {
                // Unselected annotations, and selected ones with no interaction, fall back to the
                // default cursor.
                this.SetChartCursor(MouseCursors.Default);
            }
        }
        #endregion

        #region Buttons handlers (Mouse event handlers)
        /// <summary>
        /// Detects and returns the index of the actual sweep axis page, over which the specified position is.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        protected virtual int DetectPositionOverSweepPageIndex(int x)
        {
            // The base version places every x on page 0; types that split the sweep axis into
            // pages can override this and return another index.
            return(0);
        }

        /// <summary>
        /// Resets the current mouse wheel changing state in FreeHand and Zoom interaction modes.
        /// </summary>
        protected virtual void ResetWheelState() {}

        /// <summary>
        /// Adjusts the <see cref=" AnnotationBase.LocationCoordinateSystem"/> value by user 
        /// on the actual sweep axis page, on which the mouse-over position is.
        /// </summary>
        /// <param name="sweepPageIndex"></param>
        protected virtual void AdjustLocationAxisValueByUser(int sweepPageIndex) { }

        /// <summary>
        /// Handles mouse wheel state changes in FreeHand and Zoom interaction modes.
        /// </summary>
        protected virtual void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType) { }

        /// <summary>
        /// Moves the target location point by user in OnMouseMove event handler.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="buttonDownFromTargetRenderCenter"></param>
        protected virtual void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.BindableCharting.PointFloat buttonDownFromTargetRenderCenter) { }

        /// <summary>
        /// Moves the <see cref="AnnotationBase.Anchor"/> by user in OnMouseMove event handler.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="pnRenderLocationCoordOnButtonDown"></param>
        protected virtual void MoveValueLocationByUser(float x, float y, ElvaRo.WPF.BindableCharting.PointFloat pnRenderLocationCoordOnButtonDown) { }

        /// <summary>
        /// Handles the situation when the user is over a resize nib.
        /// </summary>
        protected virtual void HandleUserOverResizeNib() 
        {
            // Both states are set together, so SetProperCursor's resize branch matches and shows
            // the size cursor.
            m_eSelectedState = SelectedState.Resizing;
            m_interactionState = InteractionState.Resize;
        }

        #endregion

        #region Events

        #region AnchorAdjustedByUser

        /// <summary>
        /// Occurs when the anchor has been adjusted by user.
        /// </summary>
        [Description("Anchor has been adjusted by user.")]
        [field: NonSerialized]
        public event AnchorAdjustedByUserEventHandler AnchorAdjustedByUser;

        /// <summary>
        /// Represents the method handling the AnchorAdjusted event.
        /// </summary>
        /// <param name="sender"></param>
        public delegate void AnchorAdjustedByUserEventHandler(object sender, AnchorAdjustedByUserEventArgs e);

        #endregion
        #region LocationRelativeOffsetChangedByUser

        /// <summary>
        /// Occurs when the location relative screen coordinate offset has been changed by user.
        /// </summary>
        [Description("Location relative screen coordinate offset has been changed by user.")]
        [field: NonSerialized]
        public event LocationRelativeOffsetChangedByUserEventHandler LocationRelativeOffsetChangedByUser;

        /// <summary>
        /// Represents the method handling the LocationRelativeOffsetChanged event.
        /// </summary>
        /// <param name="sender"></param>
        public delegate void LocationRelativeOffsetChangedByUserEventHandler(object sender, LocationRelativeOffsetChangedByUserEventArgs e);
        #endregion

        #region LocationScreenCoordinatesChangedByUser

        /// <summary>
        /// Occurs when the annotation location screen coordinates have been changed by user.
        /// </summary>
        [Description("Location screen coordinates have been changed by user.")]
        [field: NonSerialized]
        public event LocationScreenCoordinatesChangedByUserEventHandler LocationScreenCoordinatesChangedByUser;

        /// <summary>
        /// Represents the method handling the LocationScreenCoordinatesChanged event.
        /// </summary>
        /// <param name="sender"></param>
        public delegate void LocationScreenCoordinatesChangedByUserEventHandler(object sender, LocationScreenCoordinatesChangedByUserEventArgs e);
        #endregion

        #region RotatedByUser

        /// <summary>
        /// Occurs when an annotation has been rotated by user.
        /// </summary>
        [Description("Annotation has been rotated by user.")]
        [field: NonSerialized]
        public event RotatedByUserEventHandler RotatedByUser;

        /// <summary>
        /// Represents the method handling the Rotated event.
        /// </summary>
        /// <param name="sender"></param>
        public delegate void RotatedByUserEventHandler(object sender, RotatedByUserEventArgs e);
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Lets internal callers raise the button-down event through InvokeButtonDownEvent, without
        /// a real mouse press.
        /// </summary>
        internal void InvokeMouseDown() => InvokeButtonDownEvent();

        /// <summary>
        /// Handles the situation when the mouse is over a white resize rect.
        /// </summary>
        protected virtual void HandleUserOverTargetNib()
        {
            // With MovingTarget and Selecting, SetProperCursor shows the hand cursor for a
            // selected annotation, unless a nib-hover branch matches first.
            m_eSelectedState = SelectedState.MovingTarget;
            m_interactionState = InteractionState.Selecting;
        }

        /// <summary>
        /// Detects if there is a nib under the current mouse coordinates.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void DetectNibUnderCoordinates(float x, float y, int sweepPageIndex)
        {
            // An index of -1 leaves m_eMouseOverState as it is. IsPositionOver has already reset
            // the state to None and clamps negative indexes to 0 before calling here.
            if (sweepPageIndex == -1) //Invalid index
                return;

            // Nib draw data is kept once per sweep page: fields ending in 0 belong to page 0 and
            // fields ending in 1 to page 1. Any index other than 1 uses the page-0 set, so an
            // index of 2 is tested against page 0.
            DrawData ddAnchorNib = m_ddSelectedStateAnchorNib0;
            DrawData[] ddResizeNibs = m_aSelectedStateResizeNibsDD0;
            DrawData ddRotate = m_ddSelectedStateRotationNib0;
            DrawData ddCrosshair = m_ddSelectedStateTargetNib0;
            if (sweepPageIndex == 1)
            {
                ddAnchorNib = m_ddSelectedStateAnchorNib1;
                ddResizeNibs = m_aSelectedStateResizeNibsDD1;
                ddRotate = m_ddSelectedStateRotationNib1;
                ddCrosshair = m_ddSelectedStateTargetNib1;
            }

            // Hit testing needs the chart's rendering engine; without one, nothing is reported
            // under the point.
            if (m_chart == null || m_chart.m_rd == null)
            {
                m_eMouseOverState = MouseOverState.None;
                return;
            }
            IRenderingEngine rd = m_chart.m_rd;
            
            //Anchor nib
            if (rd.IsMouseOverDrawData(ddAnchorNib, x, y))
            {
                m_eMouseOverState = MouseOverState.AnchorNib;
                return;
            }

            //Resize nibs
            if (ddResizeNibs != null)
            {
                // The loop runs from the last index down, so when two resize nibs overlap the
                // point, the higher index wins. For example, with nibs 2 and 5 both hit, index 5
                // is recorded.
                for (int i = ddResizeNibs.Length - 1; i >= 0; i--)
                {
                    if (rd.IsMouseOverDrawData(ddResizeNibs[i], x, y))
                    {
                        // The hover index changes on every call that finds a nib. The mouse-down
                        // copy is written only during a MouseDown event, so it keeps the nib
                        // grabbed at press time.
                        m_iMouseOverResizeNibIndex = i;
                        if (UserInteractiveDeviceEventType.MouseDown == m_userInteractiveDeviceEventType)
                            m_iMouseOverResizeNibIndexMouseDown = i;
                        m_eMouseOverState = MouseOverState.ResizeNib;
                        return;
                    }
                }
            }

            //Rotation nib
            if (rd.IsMouseOverDrawData(ddRotate, x, y))
            {
                m_eMouseOverState = MouseOverState.RotateNib;
                return;
            }

            //Target nib
            if (rd.IsMouseOverDrawData(ddCrosshair, x, y))
            {
                // No return is needed after the last test. When no nib is hit, m_eMouseOverState
                // keeps its value, which is None when called from IsPositionOver.
                m_eMouseOverState = MouseOverState.TargetNib;
            }
        }

        /// <summary>
        /// Returns the most appropriate rendering engine GDI/DX, used by the Arc (resizing and rotation).
        /// </summary>
        /// <returns></returns>
        private IRenderingEngine GetRenderingEngine(bool gdi = true)
        {
            // Returns null without a chart. With the default gdi = true it returns the GDI engine
            // m_reGDI; otherwise it returns the main engine m_rd.
            if (m_chart == null)
                return null;
            return gdi ? m_chart.m_reGDI : m_chart.m_rd;
        }

        /// <summary>
        /// Calculates the delta: <br />
        /// <br />    deltaXY
        /// <br />    {
        /// <br />      - Negative to enlarge the dimension in a specific direction
        /// <br />      
        /// <br />      - Positive to reduce the dimension in a specific direction
        /// <br />      
        /// <br />    }
        /// </summary>
        /// <param name="pnCorner1"></param>
        /// <param name="pnCorner2"></param>
        /// <param name="fMouseX"></param>
        /// <param name="fMouseY"></param>
        /// <param name="originalEdgeHalfLength"></param>
        /// <param name="pnRenderBoxCenterMouseDown">Rendering coordinate of the center of the box</param>
        /// <returns></returns>
        private float CalcDeltaFromCenterOfEdgeToCurrentMousePosition(PointFloat pnCorner1, PointFloat pnCorner2, float fMouseX, float fMouseY, float originalEdgeHalfLength, PointFloat pnRenderBoxCenterMouseDown)
        {
            //Calc vEdge start point (mid point m)
            PointFloat mid;
            // mid is the midpoint of the dragged edge, which is where the side resize nib sits.
            mid.X = (pnCorner1.X + pnCorner2.X) / 2.0f;
            mid.Y = (pnCorner1.Y + pnCorner2.Y) / 2.0f;

            //Calc vector V: mid point between pn1 and pn2/pn3
            SharpDX.Vector2 vMiddleOfSideToMouseOver;
            // This is the grab offset: how far the press point stored in m_pnMouseDownCoord was
            // from the edge midpoint. That field must hold the press position before this method
            // is called during a drag.
            vMiddleOfSideToMouseOver.X = (m_pnMouseDownCoord.X - mid.X);
            vMiddleOfSideToMouseOver.Y = (m_pnMouseDownCoord.Y - mid.Y);

            //Calc vector W: from original box center, to this mid:
            SharpDX.Vector2 vFromOrigCenterToMiddleOfSide;
            // This vector from the box center to the edge midpoint gives the direction the edge
            // moves in. Its length is half the box dimension across that edge.
            vFromOrigCenterToMiddleOfSide.X = mid.X - pnRenderBoxCenterMouseDown.X;
            vFromOrigCenterToMiddleOfSide.Y = mid.Y - pnRenderBoxCenterMouseDown.Y;

            //Mouse current location
            SharpDX.Vector2 vFromOrigCenterToCurrent;
            // The current pointer position, measured from the box center as it was at mouse-down.
            vFromOrigCenterToCurrent.X = fMouseX - pnRenderBoxCenterMouseDown.X;
            vFromOrigCenterToCurrent.Y = fMouseY - pnRenderBoxCenterMouseDown.Y;

            //Subtract the offset 
            SharpDX.Vector2 vFromMouseDownCenterToCurrent;
            // Removing the grab offset gives where the edge midpoint would now be, so a press
            // slightly off the nib does not make the box jump. For example, corners (0,0) and
            // (0,10) give mid (0,5); a press at (1,6) gives offset (1,1); with center (5,5) and
            // current mouse (-2,6), this yields (-7,1) - (1,1) = (-8,0), against a center-to-mid
            // vector of (-5,0).
            vFromMouseDownCenterToCurrent.X = vFromOrigCenterToCurrent.X - vMiddleOfSideToMouseOver.X;
            vFromMouseDownCenterToCurrent.Y = vFromOrigCenterToCurrent.Y - vMiddleOfSideToMouseOver.Y;

            //Projections
            float projScalar = Tools2D.CalculateScalarVectorProjection(vFromMouseDownCenterToCurrent, vFromOrigCenterToMiddleOfSide);
            // The result is zero when projScalar is 1 and changes linearly with it, scaled by the
            // half edge length. For example, a half length of 20 with projScalar 1.5 gives 20 *
            // 0.5 = 10; with projScalar 0.75 it gives -5. The summary above gives the sign
            // convention for enlarging and reducing.
            float funcValStart = originalEdgeHalfLength * (projScalar - 1.0f);

            return funcValStart;
        }

        /// <summary>
        /// Calculates the delta: <br />
        /// <br />   h,v,d
        /// <br />   {
        /// <br />      - Negative to enlarge the dimension in a specific direction
        /// <br />      
        /// <br />      - Positive to reduce the dimension in a specific direction
        /// <br />      
        /// <br />   }
        /// <br />   h - horizontal
        /// <br />   v - vertical
        /// <br />   d - diagonal
        /// <br />
        /// </summary>
        /// <param name="pnCorner"></param>
        /// <param name="fMouseX"></param>
        /// <param name="fMouseY"></param>
        /// <param name="originalHalfDiagonalLength"></param>
        /// <param name="pnRenderBoxCenterMouseDown"></param>
        /// <returns></returns>
        private float CalcDiagonalDeltaFromCornerToCurrentMousePosition(PointFloat pnCorner, float fMouseX, float fMouseY, float originalHalfDiagonalLength, PointFloat pnRenderBoxCenterMouseDown)
        {
            //vU - from corner to mouse down coordinate
            SharpDX.Vector2 vU;
            // Grab offset from the dragged corner to the press point in m_pnMouseDownCoord. It is
            // applied the same way as in the edge version, but measured from the corner instead of
            // an edge midpoint.
            vU.X = (m_pnMouseDownCoord.X - pnCorner.X);
            vU.Y = (m_pnMouseDownCoord.Y - pnCorner.Y);

            //Calc vector W: from original box center, to this mid:
            SharpDX.Vector2 vFromOrigCenterToCorner;
            // The direction is along the half diagonal, from the box center at mouse-down to the
            // corner, so a corner nib scales both dimensions together.
            vFromOrigCenterToCorner.X = pnCorner.X - pnRenderBoxCenterMouseDown.X;
            vFromOrigCenterToCorner.Y = pnCorner.Y - pnRenderBoxCenterMouseDown.Y;

            //Mouse current location
            SharpDX.Vector2 vFromOrigCenterToCurrent;
            vFromOrigCenterToCurrent.X = (float)fMouseX - pnRenderBoxCenterMouseDown.X;
            vFromOrigCenterToCurrent.Y = (float)fMouseY - pnRenderBoxCenterMouseDown.Y;

            //Subtract the offset 
            SharpDX.Vector2 vFromMouseDownCenterToCurrent;
            // The pointer position minus the grab offset is the corner position the user is
            // dragging toward, measured from the original center.
            vFromMouseDownCenterToCurrent.X = vFromOrigCenterToCurrent.X - vU.X;
            vFromMouseDownCenterToCurrent.Y = vFromOrigCenterToCurrent.Y - vU.Y;

            //Projections
            float projScalar = Tools2D.CalculateScalarVectorProjection(vFromMouseDownCenterToCurrent, vFromOrigCenterToCorner);
            // Same scaling as the edge version, using the half diagonal length. For example, a
            // half diagonal of 30 with projScalar 1.2 gives 30 * 0.2 = 6.
            float funcValStart = originalHalfDiagonalLength * (projScalar - 1.0f);

            return funcValStart;
        }

        /// <summary>
        /// Detects if the mouse is over specific coordinates.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="useDIP"></param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The state is cleared first so a hover result from an earlier call is never reported
            // for this point.
            m_eMouseOverState = MouseOverState.None;
            if (m_chart == null || m_chart.m_rd == null)
                return (false);//Chart not inited yet.

            // The point is converted in place, so everything below works in pixels.
            if (useDIP)
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);

            // With no X axis, everything is on page 0. A negative page index from the axis is also
            // clamped to 0, so the -1 early exit in DetectNibUnderCoordinates is never taken from
            // here.
            int sweepPageIndex = m_axisX != null ? m_axisX.GetSweepPageIndexFromCoordinate(x) : 0;
            if (sweepPageIndex < 0)
                sweepPageIndex = 0;
            DetectNibUnderCoordinates(x, y, sweepPageIndex);
            // A nib hit takes precedence over the body, and m_eMouseOverState keeps the specific
            // nib kind for SetProperCursor.
            if (m_eMouseOverState != MouseOverState.None)
                return (true);

            //Whole annotation
            m_eMouseOverState = MouseOverState.Annotation;
            // The state is set to Annotation before the body tests and is cleared again at the end
            // if nothing is hit.
            DrawData[] aDD;
            PointFloat pnBodyCenter, pnBodyAnchor;
            if (sweepPageIndex == 0)
            {
                // On page 0, if all five page-0 parts have no draw data, the page-1 parts are
                // tested instead.
                if (m_ddFillStencil0 != null || m_ddBorder0 != null || m_ddArrowLineDrawData0 != null || m_ddArrowBeginTip0 != null || m_ddArrowEndTip0 != null)
                {
                    aDD = new DrawData[] { m_ddFillStencil0, m_ddBorder0, m_ddArrowLineDrawData0, m_ddArrowBeginTip0, m_ddArrowEndTip0 };
                }
                else
                {
                    aDD = new DrawData[] { m_ddFillStencil1, m_ddBorder1, m_ddArrowLineDrawData1, m_ddArrowBeginTip1, m_ddArrowEndTip1 };
                }
                // The text center and anchor for the selected page are used by the
                // rotated-rectangle text test below.
                pnBodyCenter = m_pnTextLocation0.ToPointFloat().ToRenderingType();
                pnBodyAnchor = m_pnTextAnchor0.ToPointFloat().ToRenderingType();
            }
            else
            {
                aDD = new DrawData[] { m_ddFillStencil1, m_ddBorder1, m_ddArrowLineDrawData1, m_ddArrowBeginTip1, m_ddArrowEndTip1 };
                pnBodyCenter = m_pnTextLocation1.ToPointFloat().ToRenderingType();
                pnBodyAnchor = m_pnTextAnchor1.ToPointFloat().ToRenderingType();
            }
            // The parts are fill, border, arrow line and the two arrow tips; the first one under
            // the point returns true. After that, only AnnotationXY with visible text also tests a
            // rectangle of the measured text size, rotated by m_dAngle.
            for (int i = 0; i < aDD.Length; i++)
            {
                if (m_chart.m_rd.IsMouseOverDrawData(aDD[i], x, y))
                    return (true);
            }

            //Text
            if (m_textStyle.m_bVisible && this is AnnotationXY && Tools2D.CheckIfPointIsInsideRotatedRect(new PointFloat(x, y), pnBodyCenter, pnBodyAnchor, new SizeFloat(m_rectTextMeasured.Width, m_rectTextMeasured.Height), m_dAngle))
                return (true);

            //Nothing
            m_eMouseOverState = MouseOverState.None;
            // Nothing was hit, so the provisional Annotation state is cleared and SetProperCursor
            // will not treat the pointer as over this annotation.
            return (false);
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Sets the sub node owners of this node and of all the sub-nodes.
        /// </summary>
        /// <param name="ownerNode"></param>
        /// <returns></returns>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The base class runs first; then each child that is present is re-owned to this
            // annotation. The results are OR-ed, so a change in any single child counts.
            bool bSubNodesChanged = base.SetSubNodeOwners(ownerNode);

            if (m_sizeScreenCoords != null)
                bSubNodesChanged |= m_sizeScreenCoords.SetSubNodeOwners(this);
            if (m_pnLocationScreenCoords != null)
                bSubNodesChanged |= m_pnLocationScreenCoords.SetSubNodeOwners(this);
            if (m_pnAnchor != null)
                bSubNodesChanged |= m_pnAnchor.SetSubNodeOwners(this);
            if (m_fill != null)
                bSubNodesChanged |= m_fill.SetSubNodeOwners(this);
            if (m_lineStyleBorder != null)
                bSubNodesChanged |= m_lineStyleBorder.SetSubNodeOwners(this);
            if (m_lineStyleArrow != null)
                bSubNodesChanged |= m_lineStyleArrow.SetSubNodeOwners(this);
            if (m_shadow != null)
                bSubNodesChanged |= m_shadow.SetSubNodeOwners(this);
            if (m_textStyle != null)
                bSubNodesChanged |= m_textStyle.SetSubNodeOwners(this);
            if (m_pnLocationRelativeOffset != null)
                bSubNodesChanged |= m_pnLocationRelativeOffset.SetSubNodeOwners(this);
            if (m_nibStyle != null)
                bSubNodesChanged |= m_nibStyle.SetSubNodeOwners(this);
            if (m_targetScreenCoord != null)
                bSubNodesChanged |= m_targetScreenCoord.SetSubNodeOwners(this);

            // Cached draw data is freed after any ownership change, so it is rebuilt on the next
            // render.
            if (bSubNodesChanged)
                FreeDrawData(InternalEnums.FreeDrawDataReason.None);
            return bSubNodesChanged;
        }

        /// <summary>
        /// Invoked when a child property value changes.
        /// </summary>
        /// <param name="relayer"></param>
        /// <param name="source"></param>
        /// <param name="flags"></param>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param = null)
        {
            // A text style change can change the text size, so the measured text rectangle is
            // reset to Empty and the draw data is freed before the change is passed upward.
            if (relayer == m_textStyle)
            {
                m_rectTextMeasured = RectangleRD.Empty;
                FreeDrawData(InternalEnums.FreeDrawDataReason.PropertyChanged);
            }

            // The change is relayed with this annotation as the relayer, so the parent sees it as
            // coming from the annotation rather than from the text style.
            base.ChildPropertyChanged(this, source, flags, param);
        }

        internal void TriangleAnnotationsAuto(RectangleRD rectTextMeasured, ref SizeFloat size)
        {
            // Null or empty text leaves rowCount at 0 and m_sRowStrings null, so the loop is
            // skipped and the multi-row branch runs with widestRow and rowHeight both 0.
            int rowCount = 0;
            m_sRowStrings = null;
            if (!string.IsNullOrEmpty(m_strText))
            {
                // Environment.NewLine comes first, so on Windows "\r\n" counts as one break rather
                // than two. StringSplitOptions.None keeps empty rows, so "a\n\nb" gives three
                // rows.
                m_sRowStrings = m_strText.Split(new[] { Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None);
                rowCount = m_sRowStrings.Length;
            }

            float widestRow = 0;
            int widestRowIndex = 0;
            float rowHeight = 0;
            for (int i = 0; i < rowCount; i++)
            {
                // Measuring uses m_chart without a null check, so a chart must be attached
                // whenever the text is non-empty.
                RectangleRD rectMeasureRow = m_chart.m_measureString(m_sRowStrings[i], m_textStyle.m_font);
                // Each row overwrites rowHeight, so after the loop it holds the last row's height.
                rowHeight = rectMeasureRow.Height;
                if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
                {
                    if (rectMeasureRow.Width > widestRow)
                        widestRow = rectMeasureRow.Width;
                }
                else
                {
                    // For centered text, each row's width is weighted by one row height per row
                    // index, and ties go to the later row. For example, with rowHeight 10, row 0
                    // at width 50 and row 1 at width 45: 45 + 10 >= 50 + 0, so row 1 is chosen
                    // (widestRow 45, index 1).
                    if (rectMeasureRow.Width + rowHeight * i >= widestRow + rowHeight * widestRowIndex)
                    {
                        widestRow = rectMeasureRow.Width;
                        widestRowIndex = i;
                    }
                }
            }
            if (rowCount == 1)
            {
                // One row gives a square whose side is text width + text height + twice the
                // padding. For example, width 40, height 12 and padding 5 give 62 x 62.
                size.Width = rectTextMeasured.Width + rectTextMeasured.Height + 2 * m_iAutoSizePadding;
                size.Height = size.Width;
            }
            else
            {
                if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
                {   //All lines are left, right or justified - don't count extra rows
                    // Left, right or justified text: the widest row plus the whole text height and
                    // padding give the width; the height is the width plus another two paddings.
                    // For example, widest 60, height 36, padding 5 gives 106 wide and 116 high.
                    size.Width = widestRow + rectTextMeasured.Height + 2 * m_iAutoSizePadding;
                    size.Height = size.Width + 2 * m_iAutoSizePadding;
                }
                else
                {
                    // Centered text widens by rowHeight times the widest row's index, with index 1
                    // counted as 2 and index 0 adding nothing. For example, widest 45, rowHeight
                    // 10, index 1, padding 5 gives 45 + 20 + 10 = 75 wide and 85 high.
                    size.Width = widestRow + rowHeight * ((widestRowIndex == 1) ? 2 : widestRowIndex) + 2 * m_iAutoSizePadding;
                    size.Height = size.Width + rowHeight;
                }
            }
        }

        /// @cond EXCLUDE
        public override string ToString()
        {
            // Every annotation returns an empty string here.
            return "";
        }
        /// @endcond

        #endregion

        #region DependencyProperties

        #region internal DependencyProperty callbacks

        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every callback below follows the same pattern: cast the sender, read the new value,
            // return without redrawing when it equals the stored field, otherwise store it and
            // invalidate the chart.
            AnnotationBase annotation = (AnnotationBase)d;

            bool bVal = (bool)e.NewValue;
            if (annotation.m_bVisible == bVal)
                return;

            annotation.m_bVisible = bVal;
            annotation.InvalidateChart();
        }

        internal static void StyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            AnnotationStyle val = (AnnotationStyle)e.NewValue;
            if (annotation.m_style == val)
                return;

            annotation.m_style = val;
            annotation.InvalidateChart();
        }

        internal static void OnNibStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            AnnotationNibStyle val = (AnnotationNibStyle)e.NewValue;
            if (annotation.m_nibStyle == val)
                return;

            // Unlike plain fields, the nib style is stored through SetNibStyle rather than by
            // direct assignment.
            annotation.SetNibStyle(val);
            annotation.InvalidateChart();
        }

        

        internal static void OnAnchorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            PointDoubleXY val = (PointDoubleXY)e.NewValue;
            if (annotation.m_pnAnchor == val)
                return;

            // The anchor is stored through SetAnchor before the chart is invalidated.
            annotation.SetAnchor(val);
            annotation.InvalidateChart();
        }

        internal static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)(d);

            bool bVal = (bool)e.NewValue;
            if (annotation.m_bSelected == bVal)
                return;

            annotation.m_bSelected = bVal;
            annotation.InvalidateChart();
        }

        internal static void OnLocationScreenCoordsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;
            PointDoubleXY val = (PointDoubleXY)e.NewValue;
            if (annotation.m_pnLocationScreenCoords == val)
                return;

            // Location screen coordinates are stored through SetLocationScreenCoords.
            annotation.SetLocationScreenCoords(val);
            annotation.InvalidateChart();
        }

        internal static void OnLocationCoordinateSystemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            CoordinateSystem val = (CoordinateSystem)e.NewValue;
            if (annotation.m_locationCoordSystem == val)
                return;

            annotation.m_locationCoordSystem = val;
            annotation.InvalidateChart();
        }

        internal static void OnTargetCoordinateSystemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            AnnotationTargetCoordinates val = (AnnotationTargetCoordinates)e.NewValue;
            if (annotation.m_targetCoordSystem == val)
                return;

            annotation.m_targetCoordSystem = val;
            annotation.InvalidateChart();
        }

        internal static void OnTargetScreenCoordsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;
            PointDoubleXY val = (PointDoubleXY)e.NewValue;
            if (annotation.m_targetScreenCoord == val)
                return;

            // Target screen coordinates are stored through SetTargetScreenCoord.
            annotation.SetTargetScreenCoord(val);
            annotation.InvalidateChart();
        }

        internal static void OnLocationRelativeOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;
            PointDoubleXY val = (PointDoubleXY)e.NewValue;
            if (annotation.m_pnLocationRelativeOffset == val)
                return;

            // The relative offset is stored through SetLocationRelativeOffset.
            annotation.SetLocationRelativeOffset(val);
            annotation.InvalidateChart();
        }

        internal static void OnTextStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            AnnotationTextStyle val = (AnnotationTextStyle)e.NewValue;
            if (annotation.m_textStyle == val)
                return;

            // The text style is stored through SetTextStyle.
            annotation.SetTextStyle(val);
            annotation.InvalidateChart();
        }

        internal static void OnSizeScreenCoordsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            SizeDoubleXY val = (SizeDoubleXY)e.NewValue;
            if (annotation.m_sizeScreenCoords == val)
                return;

            // The screen size is stored through SetSizeScreenCoords.
            annotation.SetSizeScreenCoords(val);
            annotation.InvalidateChart();
        }

        internal static void OnArrowStyleBeginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            ArrowStyle val = (ArrowStyle)e.NewValue;
            if (annotation.m_arrowStyleBegin == val)
                return;

            annotation.m_arrowStyleBegin = val;
            annotation.InvalidateChart();
        }

        internal static void OnArrowStyleEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            ArrowStyle val = (ArrowStyle)e.NewValue;
            if (annotation.m_arrowStyleEnd == val)
                return;

            annotation.m_arrowStyleEnd = val;
            annotation.InvalidateChart();
        }

        internal static void OnArrowEndAspectRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            double val = (double)e.NewValue;
            if (annotation.m_dArrowEndAspectRatio == val)
                return;

            annotation.m_dArrowEndAspectRatio = val;
            // The cached square root is updated together with the ratio, so the two never
            // disagree. Validation keeps the ratio at or above 0.000001, so the root is positive;
            // for example, a ratio of 4 caches 2.
            annotation.m_dArrowEndAspectRatioSquareRooted = Math.Sqrt(annotation.m_dArrowEndAspectRatio);
            annotation.InvalidateChart();
        }

        internal static void OnAllowRotateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            bool bVal = (bool)e.NewValue;
            if (annotation.m_bAllowRotateByMouse == bVal)
                return;

            // The value arrives here after CoerceAllowRotate, so AnnotationXY with
            // AxisValuesBoundaries sizing never stores true.
            annotation.m_bAllowRotateByMouse = bVal;
            annotation.InvalidateChart();
        }

        internal static void OnAnchorAdjustByMouseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            bool bVal = (bool)e.NewValue;
            if (annotation.m_bAllowAnchorAdjustByMouse == bVal)
                return;

            annotation.m_bAllowAnchorAdjustByMouse = bVal;

            // m_bAllowSecondaryDragging combines the anchor and target permissions. Enabling the
            // anchor adds Anchor to the set: None becomes Anchor and Target becomes
            // AnchorAndTarget.
            if (bVal)//The adjustment is true
            {
                if (MultipleMouseMoveObjects.None == annotation.m_bAllowSecondaryDragging)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Anchor;
                else if (annotation.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Target)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.AnchorAndTarget;
            }
            else
            {
                // Disabling the anchor removes it: Anchor becomes None and AnchorAndTarget becomes
                // Target. A set that already lacks the anchor is left unchanged.
                if (annotation.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Anchor)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.None;
                else if (annotation.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.AnchorAndTarget)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Target;
            }

            annotation.InvalidateChart();
        }

        internal static void OnResizeByMouseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            bool bVal = (bool)e.NewValue;
            if (annotation.m_bAllowResizeByMouse == bVal)
                return;

            // Only the flag is stored; SetProperCursor reads it to decide whether hovering a
            // resize nib shows the resize cursor.
            annotation.m_bAllowResizeByMouse = bVal;

            annotation.InvalidateChart();
        }

        internal static void OnTargetMoveByMouseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            bool bVal = (bool)e.NewValue;
            if (annotation.m_bAllowTargetMoveByMouse == bVal)
                return;

            annotation.m_bAllowTargetMoveByMouse = bVal;

            // This mirrors the anchor callback for the target: enabling adds Target (None becomes
            // Target, Anchor becomes AnchorAndTarget).
            if (bVal)//The adjustment is true
            {
                if (MultipleMouseMoveObjects.None == annotation.m_bAllowSecondaryDragging)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Target;
                else if (annotation.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Anchor)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.AnchorAndTarget;
            }
            else
            {
                // Disabling removes Target: Target becomes None and AnchorAndTarget becomes
                // Anchor.
                if (annotation.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Target)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.None;
                else if (annotation.m_bAllowSecondaryDragging == MultipleMouseMoveObjects.AnchorAndTarget)
                    annotation.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.Anchor;
            }

            annotation.InvalidateChart();
        }

        internal static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            Fill val = (Fill)e.NewValue;
            if (annotation.m_fill == val)
                return;

            // Fill, shadow, border and arrow line styles are stored through their setter methods
            // rather than by direct assignment.
            annotation.SetFill(val);
            annotation.InvalidateChart();
        }

        internal static void OnShadowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            Shadow val = (Shadow)e.NewValue;
            if (annotation.m_shadow == val)
                return;

            annotation.SetShadow(val);
            annotation.InvalidateChart();
        }

        internal static void OnBorderLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;
            LineStyle val = (LineStyle)e.NewValue;
            if (annotation.m_lineStyleBorder == val)
                return;

            annotation.SetBorderLineStyle(val);
            annotation.InvalidateChart();
        }

        internal static void OnBorderVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;
            bool bVal = (bool)e.NewValue;
            if (annotation.m_bBorderVisible == bVal)
                return;

            annotation.m_bBorderVisible = bVal;
            annotation.InvalidateChart();
        }

        internal static void OnArrowLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            LineStyle val = (LineStyle)e.NewValue;
            if (annotation.m_lineStyleArrow == val)
                return;

            annotation.SetArrowLineStyle(val);
            annotation.InvalidateChart();
        }

        internal static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            String val = (String)e.NewValue;
            if (annotation.m_strText == val)
                return;

            // Text is stored through SetAnnotationText. The callback stores no measured rectangle
            // or row data itself.
            annotation.SetAnnotationText(val);
            annotation.InvalidateChart();
        }

        internal static void AutoSizePaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            int val = (int)e.NewValue;
            if (annotation.m_iAutoSizePadding == val)
                return;

            // Padding is used by TriangleAnnotationsAuto, where it is counted twice in the width.
            annotation.m_iAutoSizePadding = val;
            annotation.InvalidateChart();
        }

        internal static void RotateAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            double val = (double)e.NewValue;
            if (annotation.m_dAngle == val)
                return;

            // The value arrives after CoerceRotateAngle, so AnnotationXY with AxisValuesBoundaries
            // sizing stores 0.
            annotation.m_dAngle = val;
            annotation.InvalidateChart();
        }

        internal static void CornerRoundRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            int val = (int)e.NewValue;
            if (annotation.m_iCornerRoundRadius == val)
                return;

            annotation.m_iCornerRoundRadius = val;
            annotation.InvalidateChart();
        }

        internal static void LayerGroupingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationBase annotation = (AnnotationBase)d;

            bool bVal = (bool)e.NewValue;
            if (annotation.m_bLayerGrouping == bVal)
                return;

            annotation.m_bLayerGrouping = bVal;
            annotation.InvalidateChart();
        }
        #endregion

        #region Property validations

        internal static bool ValidateArrowEndAspectRatio(object value)
        {
            double val = (double)value;

            // WPF runs validation before coercion and rejects values that fail with an
            // ArgumentException from SetValue; for example, 0.0 and negative ratios fail.
            return 0.000001 <= val;
        }

        internal static bool ValidateAutoSizePadding(object value)
        {
            int val = (int)value;

            // Zero padding is allowed; any negative value fails.
            return 0 <= val;
        }
        internal static bool ValidateCornerRoundRadius(object value)
        {
            int val = (int)value;

            // The radius must be at least 1, so 0 fails validation.
            return 1 <= val;
        }
        #endregion

        #region Peroperty coercion callbacks

        internal static object CoerceArrowEndAspectRatio(DependencyObject d, object value)
        {
            double val = (double)value;
            // Values below the bound are raised to 0.000001; others pass unchanged.
            if (val < 0.000001)
                val = 0.000001;

            return val;
        }

        internal static object CoerceAllowRotate(DependencyObject d, object value)
        {
            // AnnotationXY with AxisValuesBoundaries sizing always coerces rotation by mouse to
            // false, whatever value is requested. Every other annotation keeps the requested
            // value.
            AnnotationBase annotation = (AnnotationBase)d;
            bool bVal = (bool)value;

            //Rotation is not allowed by mouse, if we have collapsed annotation
            if (annotation is AnnotationXY && ((AnnotationXY)annotation).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                return false;
            return bVal;
        }

        internal static object CoerceAutoSizePadding(DependencyObject d, object value)
        {
            int val = (int)value;

            // Negative padding is raised to 0.
            if (val < 0)
                val = 0;

            return val;
        }

        internal static object CoerceRotateAngle(DependencyObject d, object value)
        {
            // AnnotationXY with AxisValuesBoundaries sizing always gets an angle of 0.0. Every
            // other annotation keeps the requested angle.
            AnnotationBase annotation = (AnnotationBase)d;
            double dVal = (double)value;
            //Rotation of 0 is done, if we have collapsed annotation
            if (annotation is AnnotationXY && ((AnnotationXY)annotation).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                return 0.0;
            return dVal;
        }

        #endregion

        #region Peroperty coerce callbacks

        internal static object CoerceCornerRoundRadius(DependencyObject d, object value)
        {
            int val = (int)value;
            // Radii below 1 are raised to 1; for example, -3 becomes 1.
            if (val < 1)
                val = 1;

            return val;
        }
        #endregion

        #region Regular Properties

        /// <summary>
        /// Gets and sets annotation visible state. This is a dependency property.
        /// </summary>
        [Description("Gets and sets annotation visible state. This is a dependency property.")]
        public bool Visible
        {
            // The getter returns the effective value after coercion. The setter goes through
            // SetValue, so validation, coercion and any registered change callback run.
            get { return ((bool)this.GetValue(VisibleProperty)); }
            set { this.SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Gets and sets style of the main layout of annotation. This is a dependency property.
        /// </summary>
        [Description("Gets and sets style of the main layout of annotation. This is a dependency property.")]
        public AnnotationStyle Style
        {
            // Reads and writes go through the WPF property store, not the m_style field; the field
            // is updated only by StyleChanged.
            get { return ((AnnotationStyle)(this.GetValue(StyleProperty))); }
            set { this.SetValue(StyleProperty, value); }
        }

        /// <summary>
        /// Gets and sets nib style. Appearance of the user-interactive nibs. This is a dependency property.
        /// </summary>
        [Description("Gets and sets nib style. Appearance of the user-interactive nibs. This is a dependency property.")]
        public AnnotationNibStyle NibStyle
        {
            // The value is the dependency-property value; OnNibStyleChanged passes changes on to
            // m_nibStyle through SetNibStyle.
            get { return ((AnnotationNibStyle)(this.GetValue(NibStyleProperty))); }
            set { this.SetValue(NibStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets location where the anchor point is placed, within the control. This is a dependency property.
        /// </summary>
        [Description("Gets or sets location where the anchor point is placed, within the control. This is a dependency property.")]
        public PointDoubleXY Anchor
        {
            // The value is the dependency-property value; OnAnchorChanged passes changes on
            // through SetAnchor and then redraws.
            get { return ((PointDoubleXY)(this.GetValue(AnchorProperty))); }
            set { this.SetValue(AnchorProperty, value); }
        }
        #endregion
        #endregion
    }
}
