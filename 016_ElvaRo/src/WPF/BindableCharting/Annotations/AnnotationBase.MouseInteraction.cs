/*
 * Builds the draw data for the handles ("nibs") shown on a selected annotation, and turns pointer
 * events into selecting, moving, resizing, rotating, anchor adjustment and target moving.
 * MakeSelectedStateNibsDrawData derives nib positions from four box corners: corners at 0 to 3,
 * edge midpoints at 4 to 7. The resize switch in InteractiveDeviceStateChanged uses that same
 * index order. InteractiveDeviceStateChanged first lets the base class process the event, then
 * copies the live geometry into mouse-down fields while in the Selecting state, and later edits
 * the annotation from those copies during primary-button moves. Two parallel copy sets, suffixed 0
 * and 1, are chosen by the index from DetectPositionOverSweepPageIndex. ButtonUp clears the active
 * nib and edit mode so the next press starts fresh.
 */
using System;
using System.Windows;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using Vector2 = SharpDX.Vector2;
using InternalEnums = ElvaRo.Common.InternalEnums;
namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using Shape = ElvaRo.RenderingDefinitions.Shape;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	public abstract partial class AnnotationBase : DraggableObject, IDDContainer
	{
		/// <param name="selectedStateResizeNibsDD">resize nibs draw data array, 8 nibs at corners and y and x center edge line</param>
		internal void MakeSelectedStateNibsDrawData(Vector2[] aCornerVectors, RenderingDefinitions.PointFloat pnRenderLocationCoord,
			RenderingDefinitions.PointFloat pnRenderTargetCoord, out DrawData[] selectedStateResizeNibsDD, out DrawData selectedStateRotationNib,
			out DrawData selectedStateAnchorNib, out DrawData selectedStateTargetNib)
		{
			// Init
			selectedStateResizeNibsDD = null;
			// Every out starts null, so the caller gets null for each nib whose feature flag is
			// off, and for all of them when the chart or its renderer is missing. The corner array
			// must hold at least four entries. Corner pairs 0-1, 0-2, 1-3 and 2-3 are used as the
			// box edges below.
			selectedStateRotationNib = null;
			selectedStateAnchorNib = null;
			selectedStateTargetNib = null;

			if (m_chart == null || m_chart.m_rd == null)
				return;

			IRenderingEngine rd = m_chart.m_rd;

			#region Calc pivot point locations
			// Midpoints of the four edges: pnEdgeYC lies between corners 0 and 1, pnEdgeXC between
			// 0 and 2, pnEdgeRightYC between 1 and 3, and pnEdgeBottomXC between 2 and 3. For
			// corners (0,0) and (20,0), pnEdgeYC is (10,0).
			RenderingDefinitions.PointFloat pnEdgeYC;
			pnEdgeYC.X = (aCornerVectors[0].X + aCornerVectors[1].X) / 2;
			pnEdgeYC.Y = (aCornerVectors[0].Y + aCornerVectors[1].Y) / 2;

			RenderingDefinitions.PointFloat pnEdgeXC;
			pnEdgeXC.X = (aCornerVectors[0].X + aCornerVectors[2].X) / 2;
			pnEdgeXC.Y = (aCornerVectors[0].Y + aCornerVectors[2].Y) / 2;

			RenderingDefinitions.PointFloat pnEdgeRightYC;
			pnEdgeRightYC.X = (aCornerVectors[1].X + aCornerVectors[3].X) / 2;
			pnEdgeRightYC.Y = (aCornerVectors[1].Y + aCornerVectors[3].Y) / 2;

			RenderingDefinitions.PointFloat pnEdgeBottomXC;
			pnEdgeBottomXC.X = (aCornerVectors[2].X + aCornerVectors[3].X) / 2;
			pnEdgeBottomXC.Y = (aCornerVectors[2].Y + aCornerVectors[3].Y) / 2;
			#endregion Calc pivot point locations

			// crdB is the nib color unchanged. crdA and crdC use the style alpha with each RGB
			// channel integer-divided by 2 and by 10, so a channel of 255 becomes 127 and 25.
			ColorRD crdB = m_nibStyle.m_color;
			ColorRD crdA = new ColorRD((byte) m_nibStyle.m_iAlpha, (byte) (m_nibStyle.m_color.R/2),
				(byte) (m_nibStyle.m_color.G/2), (byte) (m_nibStyle.m_color.B/2));
			ColorRD crdC = new ColorRD((byte) m_nibStyle.m_iAlpha, (byte) (m_nibStyle.m_color.R/10),
				(byte) (m_nibStyle.m_color.G/10), (byte) (m_nibStyle.m_color.B/10));

			#region Create Draw Data
			if (m_bAllowResizeByMouse)
			{
				// Slots 0 to 3 hold the corner nibs. Slots 4 to 7 hold the edge nibs for edges
				// 0-1, 1-3, 2-3 and 0-2, which matches cases 4 to 7 of the resize switch in
				// InteractiveDeviceStateChanged.
				selectedStateResizeNibsDD = new DrawData[8];
				RenderingDefinitions.PointFloat[] pnCorners = new RenderingDefinitions.PointFloat[4];
				for (int i = 0; i < 4; i++)
				{
					pnCorners[i].X = (aCornerVectors[i].X);
					pnCorners[i].Y = (aCornerVectors[i].Y);
				}

				// Nib size scales with the style size factor; a factor of 2 gives 14 by 14 corner
				// and edge nibs.
				float fWidth = (float) (7*m_nibStyle.m_dSizeFactor);
				float fHeight = (float) (7*m_nibStyle.m_dSizeFactor);

				// Corner nibs are rectangles turned 45 degrees beyond the annotation angle, while
				// the edge nibs built next use the plain angle, so the two kinds are drawn
				// differently.
				PointShapeData psd = new PointShapeData(Shape.Rectangle, fWidth, fHeight, crdB.ToArgb(), crdC.ToArgb(),
					ColorRD.Transparent.ToArgb(), crdA.ToArgb(), 1, (float) m_dAngle + 45, 1);

				for (int i = 0; i < 4; i++)
				{
					rd.MakeShapeListDrawData(ref selectedStateResizeNibsDD[i], new[] {pnCorners[i]}, psd, false, false, null,
						PointColoringTarget.Off);
				}

				psd = new PointShapeData(Shape.Rectangle, fWidth, fHeight, crdB.ToArgb(), crdC.ToArgb(),
					ColorRD.Transparent.ToArgb(), crdA.ToArgb(), 1, (float) m_dAngle, 1);
				rd.MakeShapeListDrawData(ref selectedStateResizeNibsDD[4], new[] {pnEdgeYC}, psd, false, false, null,
					PointColoringTarget.Off);
				rd.MakeShapeListDrawData(ref selectedStateResizeNibsDD[5], new[] {pnEdgeRightYC}, psd, false, false, null,
					PointColoringTarget.Off);
				rd.MakeShapeListDrawData(ref selectedStateResizeNibsDD[6], new[] {pnEdgeBottomXC}, psd, false, false, null,
					PointColoringTarget.Off);
				rd.MakeShapeListDrawData(ref selectedStateResizeNibsDD[7], new[] {pnEdgeXC}, psd, false, false, null,
					PointColoringTarget.Off);
			}

			if (m_bAllowRotateByMouse)
			{
				float fWidth = (float) (12*m_nibStyle.m_dSizeFactor);
				float fHeight = (float) (14*m_nibStyle.m_dSizeFactor);

				PointShapeData psd = new PointShapeData(Shape.Flag, fWidth, fHeight, crdB.ToArgb(), crdC.ToArgb(),
					crdC.ToArgb(), crdC.ToArgb(), 1, (float) m_dAngle, 1);

				// The rotation flag is placed on the same point as edge nib 4, the midpoint of
				// corners 0 and 1.
				rd.MakeShapeListDrawData(ref selectedStateRotationNib, new[] {pnEdgeYC}, psd, false, false, null,
					PointColoringTarget.Off);
			}

			if (m_bAllowAnchorAdjustByMouse)
			{
				float fWidth = (float) (13*m_nibStyle.m_dSizeFactor);
				float fHeight = (float) (13*m_nibStyle.m_dSizeFactor);

				PointShapeData psd = new PointShapeData(Shape.Circle, fWidth, fHeight, crdB.ToArgb(), crdC.ToArgb(),
					ColorRD.Transparent.ToArgb(), crdA.ToArgb(), 1, (float) m_dAngle, 1);

				// The anchor nib is drawn at the render location point passed in, not on the box
				// outline.
				rd.MakeShapeListDrawData(ref selectedStateAnchorNib, new[] {new RenderingDefinitions.PointFloat(pnRenderLocationCoord.X, pnRenderLocationCoord.Y)},
					psd, false, false, null, PointColoringTarget.Off);
			}

			if (m_bAllowTargetMoveByMouse)
			{
				float fWidth = (float) (11*m_nibStyle.m_dSizeFactor);
				float fHeight = (float) (11*m_nibStyle.m_dSizeFactor);
				// The target cross gets a fixed angle of 0, so unlike the other nibs it does not
				// turn with m_dAngle.
				PointShapeData p = new PointShapeData(Shape.Cross, fWidth, fHeight,
					crdB.ToArgb(), crdC.ToArgb(), ColorRD.Transparent.ToArgb(), crdA.ToArgb(), 1, 0, 3);
				rd.MakeShapeListDrawData(ref selectedStateTargetNib, new[] {new RenderingDefinitions.PointFloat(pnRenderTargetCoord.X, pnRenderTargetCoord.Y)},
					p, false, false, null, PointColoringTarget.Off);
			}
			#endregion Create Draw Data
		}
		
		/// <summary>
		/// Handles one pointer event and returns whether this annotation consumed it. The base
		/// handler runs first and its result is the default return value. After that come, in
		/// order: click selection, mouse-down copies, starting a nib edit, hover redraw, drag
		/// edits, wheel handling, ButtonUp reset and whole-object moving.
		/// </summary>
		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs,
			UserInteractiveDeviceEventType eventType, InternalEnums.PositionOverStatus overStatus, bool dontAllowCursorChange,
			bool isOutsideGraphArea, bool isCursorInsideResizingMargin)
		{
			bool bRet;
			// The previous hover target is kept so that a change of hovered nib can trigger a
			// redraw further down. The field is reset to None so a hit from an earlier event does
			// not carry over.
			MouseOverState eOldMouseOverState = m_eMouseOverState;
			m_eMouseOverState = MouseOverState.None;

			// A hidden or non-interactive annotation, or one without a chart, declines the event.
			if (!m_bVisible || !m_bUserInteraction)
				return false;

			// Are we somewhere near enough to object
			if (m_chart == null)
				return false;

			// The pointer position comes from the chart rather than from eventArgs. It is
			// truncated to int for the page detection, which returns 0 or 1 to select a copy set;
			// any other value, such as -1, blocks the drag edits below.
			Double2 dpt = m_chart.m_d2UserInteractiveDeviceEventCoord;
			float fMouseX = (float) dpt.X;
			float fMouseY = (float) dpt.Y;

			// If sweeping mode enabled, then check are we else on first or second sweeping page
			int iOvercase = DetectPositionOverSweepPageIndex((int) fMouseX);

			// Call general region state change method
			bRet = base.InteractiveDeviceStateChanged(eventArgs, eventType, InternalEnums.PositionOverStatus.Unknown,
				dontAllowCursorChange, isOutsideGraphArea, isCursorInsideResizingMargin);

			// Get info about keys is pressed for resize check and when scanning over region
			bool bShiftPressed = (m_chart.GetModifierKeys() & InternalEnums.ModKeys.Shift) != 0;
			// bPrMPressed gates drag editing, while bAnyPrMPressed keeps hover redraws from firing
			// while any button is held.
			bool bPrMPressed = eventArgs.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool bAnyPrMPressed = eventArgs.IsAnyButtonPressed();

			// If currently in other UID original_eventArgs phase, then by-pass UID interactivity of this UserInteractiveObject
			if (m_interactionState == InteractionState.OtherUserInteractiveDeviceButtonOpen ||
				m_interactionState == InteractionState.OtherUserInteractiveDeviceButtonRelease ||
				m_interactionState == InteractionState.OtherUserInteractiveDeviceButtonSelected ||
				m_interactionState == InteractionState.OtherUserInteractiveDeviceButtonSelecting)
				return true;

			// if sizing is axisvalue boundary sizimng, event outside maindomain is not taken into account.
			bool limitStateHandler = false;
			// limitStateHandler is true only for an AnnotationXY that limits itself to the graph
			// margins while the pointer is outside the graph area; it suppresses the click, copy,
			// nib-start and drag branches.
			if (this is AnnotationXY && (((AnnotationXY) this).m_bLimitInsideGraphMargins & isOutsideGraphArea))
			{
				limitStateHandler = true;
			}

			// Copies the screen location and relative offset at press time; screen-coordinate
			// moves and secondary anchor dragging add the pointer delta to these copies.
			if (eventType == UserInteractiveDeviceEventType.ButtonDown && limitStateHandler == false)
			{
				// Save mouse coords just
				m_pnScreenLocationOnMouseDown.X = (float) m_pnLocationScreenCoords.m_dX;
				m_pnScreenLocationOnMouseDown.Y = (float) m_pnLocationScreenCoords.m_dY;
				m_pnRelativeOffsetOnMouseDown.X = (float) m_pnLocationRelativeOffset.m_dX;
				m_pnRelativeOffsetOnMouseDown.Y = (float) m_pnLocationRelativeOffset.m_dY;
			}

			// A click always leaves the method here, so none of the drag logic runs on a click.
			if (eventType == UserInteractiveDeviceEventType.ButtonClicked && limitStateHandler == false)
			{
				// A click selects the annotation only if it can be resized, rotated or
				// anchor-adjusted. Target moving alone does not make it selectable. Draw data is
				// freed so the nibs are rebuilt on the next draw.
				if (m_interactionState == InteractionState.Selected || m_interactionState == InteractionState.IdleOver)
				{
					// Check currently selected state & activate it not active
					if (m_bAllowResizeByMouse || m_bAllowRotateByMouse || m_bAllowAnchorAdjustByMouse)
					{
						m_bSelected = true;
						SetCurrentValue(SelectedProperty, m_bSelected);
						bRet = true;
						m_bRefreshDraw = true;
						// Free draw datas on used in mouse event
						FreeDrawData(InternalEnums.FreeDrawDataReason.MouseEvent);
					}
				}

				// A click while a context menu is being selected clears the selection in the same
				// way.
				if (m_interactionState == InteractionState.ContextMenuSelecting)
				{
					// Deactivate AnnotationBase-selection
					m_bSelected = false;
					SetCurrentValue(SelectedProperty, m_bSelected);
					bRet = true;
					m_bRefreshDraw = true;
					// Free draw datas on used in mouse event
					FreeDrawData(InternalEnums.FreeDrawDataReason.MouseEvent);
				}

				return bRet;
			}

			// If axis-boundaries sizing enabled, then Entering this state if selecting. Hover-situation causes immediate select, which shouldnt occur.
			// This happens when user clicks annotation, it shoulnt be assumed gettign over wilwe dragging even when mouse button is released (since neither primary button is not in any state)
			if (m_interactionState == InteractionState.Selecting && limitStateHandler == false)
			{
				// Save mouse coords just
				m_pnMouseDownCoord.X = fMouseX;
				m_pnMouseDownCoord.Y = fMouseY;
				m_pnRelativeOffsetOnMouseDown.Y = (float) m_pnLocationRelativeOffset.m_dY;
				m_pnRelativeOffsetOnMouseDown.X = (float) m_pnLocationRelativeOffset.m_dX;
				m_pnAnchorOnMouseDown.X = (float) m_pnAnchor.m_dX;
				m_pnAnchorOnMouseDown.Y = (float) m_pnAnchor.m_dY;

				// The wheel state is reset at the start of each new press.
				ResetWheelState();

				// Copies the page's corners, size box, location, box center and target as they
				// were at press time. All drag edits below measure from these copies, so each move
				// event recomputes the result from the press state instead of adding up small
				// steps. When the page index is neither 0 nor 1, no copy is taken.
				if (iOvercase == 0)
				{
					for (int i = 0; i < 4; i++)
						m_aMouseDownRenderCorners0[i] = m_aRenderCorners0[i];

					m_renderSizeBoxMouseDown0 = m_renderSizeBox0;
					m_pnRenderLocationCoordOnMouseDown0 = m_pnRenderLocationCoord0;
					m_pnRenderBoxCenterMouseDown0 = m_pnRenderBoxCenter0;
					m_pnTargetCoordOnMouseDown0.X = m_pnRenderTargetCoord0.X;
					m_pnTargetCoordOnMouseDown0.Y = m_pnRenderTargetCoord0.Y;
				}
				else if (iOvercase == 1)
				{
					for (int i = 0; i < 4; i++)
						m_aMouseDownRenderCorners1[i] = m_aRenderCorners1[i];

					m_renderSizeBoxMouseDown1 = m_renderSizeBox1;
					m_pnRenderLocationCoordOnMouseDown1 = m_pnRenderLocationCoord1;
					m_pnRenderBoxCenterMouseDown1 = m_pnRenderBoxCenter1;
					m_pnTargetCoordOnMouseDown1.X = m_pnRenderTargetCoord1.X;
					m_pnTargetCoordOnMouseDown1.Y = m_pnRenderTargetCoord1.Y;
				}
			}

			if (m_bSelected)
			{
				bRet = true;

				// Falls back to the page-0 copies when the page index matches neither copy set.
				RenderingDefinitions.PointFloat[] aRenderCornersOnMouseDown = m_aMouseDownRenderCorners0;
				if (iOvercase == 0)
					aRenderCornersOnMouseDown = m_aMouseDownRenderCorners0;
				else if (iOvercase == 1)
					aRenderCornersOnMouseDown = m_aMouseDownRenderCorners1;

				// Outer limitstatehandler taken care that this state wont occur.
				if (m_interactionState == InteractionState.Selecting && limitStateHandler == false)
				{
					// Anchor handle mouse pressed check
					if (MouseOverState.AnchorNib == m_eMouseOverState)
					{
						// Handle anchor nib
						m_eSelectedState = SelectedState.AdjustingAnchor;

						// Starting an anchor edit returns at once, so the drag branch only runs on
						// later move events.
						if (!dontAllowCursorChange)
							SetChartCursor(MouseCursors.Hand);
						return true;
					}
						// Resize nib mouse pressed check
					else if (MouseOverState.ResizeNib == m_eMouseOverState)
					{
						if (!dontAllowCursorChange)
							SetChartCursor(MouseCursors.SizeAll);

						// HandleUserOverResizeNib is left to set up the resize state; the resize
						// branch below needs SelectedState.Resizing and a nib index of 0 or more.
						HandleUserOverResizeNib();
					}
						// Rotate nib mouse pressed check
					else if (MouseOverState.RotateNib == m_eMouseOverState)
					{
						// Rotation is measured against the starting angle. m_dOrigAngle holds the
						// annotation angle and m_dAngleStart holds the pointer direction at press
						// time.
						m_eSelectedState = SelectedState.Rotating;
						m_dAngleOnRotateStart = m_dAngle;
						double dNormX = 0, dNormY = 0;

						if (iOvercase == 0)
						{
							dNormX = fMouseX - m_pnRenderLocationCoord0.X;
							dNormY = m_pnRenderLocationCoord0.Y - fMouseY;
						}
						else if (iOvercase == 1)
						{
							dNormX = fMouseX - m_pnRenderLocationCoord1.X;
							dNormY = m_pnRenderLocationCoord1.Y - fMouseY;
						}

						// Direction from the render location to the pointer, with y flipped so
						// that up is positive. For location (100,100) and pointer (110,90), this
						// gives (10,10) and a start angle of pi/4.
						double dNLen = Math.Sqrt(dNormX*dNormX + dNormY*dNormY);
						dNormX /= dNLen;
						dNormY /= dNLen;

						m_dAngleStart = Math.Atan2(dNormY, dNormX);

						m_dOrigAngle = m_dAngle;

						if (!dontAllowCursorChange)
							SetChartCursor(MouseCursors.Rotate);

						// Switching to the Rotate interaction state ends the Selecting state, so
						// the copies above are not retaken while the rotation drag goes on.
						m_interactionState = InteractionState.Rotate;
					}
						// Or over edit nib - if allowed
					else if (MouseOverState.TargetNib == m_eMouseOverState)
					{
						HandleUserOverTargetNib();
					}
				}

				// Check either mouse-over on nibs acitvity
				if (eventType == UserInteractiveDeviceEventType.Moved && !bAnyPrMPressed && !limitStateHandler &&
					eOldMouseOverState != m_eMouseOverState)
				{
					// Pure hover: a redraw is requested only when the hovered nib changed since
					// the previous event, which avoids a redraw on every move.
					m_bRefreshDraw = true;
					return true;
				}

				// Resizing during drag
				if (eventType == UserInteractiveDeviceEventType.Moved & bPrMPressed && iOvercase != -1 && !limitStateHandler)
				{
					// The copies for the active page are read so that every edit below is relative
					// to the press state.
					RenderingDefinitions.PointFloat pnLocCoordOnMouseDown = new RenderingDefinitions.PointFloat(0, 0);
					RenderingDefinitions.PointFloat pnTargetCoordOnMouseDown = new RenderingDefinitions.PointFloat(0, 0);
					RenderingDefinitions.PointFloat pnBoxCenterOnMouseDown = new RenderingDefinitions.PointFloat(0, 0);

					if (iOvercase == 0)
					{
						pnLocCoordOnMouseDown = m_pnRenderLocationCoordOnMouseDown0;
						pnTargetCoordOnMouseDown = m_pnTargetCoordOnMouseDown0;
						pnBoxCenterOnMouseDown = m_pnRenderBoxCenterMouseDown0;
					}
					else if (iOvercase == 1)
					{
						pnLocCoordOnMouseDown = m_pnRenderLocationCoordOnMouseDown1;
						pnTargetCoordOnMouseDown = m_pnTargetCoordOnMouseDown1;
						pnBoxCenterOnMouseDown = m_pnRenderBoxCenterMouseDown1;
					}

					// The new angle is the original angle plus the change in pointer direction
					// around the render location since the press.
					if (m_eSelectedState == SelectedState.Rotating)
					{
						double dNormX = 0, dNormY = 0;

						if (iOvercase == 0)
						{
							dNormX = fMouseX - m_pnRenderLocationCoord0.X;
							dNormY = m_pnRenderLocationCoord0.Y - fMouseY;
						}
						else if (iOvercase == 1)
						{
							dNormX = fMouseX - m_pnRenderLocationCoord1.X;
							dNormY = m_pnRenderLocationCoord1.Y - fMouseY;
						}

						double dNLen = Math.Sqrt(dNormX*dNormX + dNormY*dNormY);
						dNormX /= dNLen;
						dNormY /= dNLen;

						double dAngle = Math.Atan2(dNormY, dNormX);

						dAngle -= m_dAngleStart;
						
						// Convert the rotation back to degrees
						m_dAngle = m_dOrigAngle + MathRoutines.RadiansAsDegrees(dAngle);
						// C# % keeps the sign, so the angle stays within (-360, 360). For example,
						// an original angle of 10 degrees plus a pointer turn from 45 to 90
						// degrees gives 55.
						m_dAngle %= 360;

						// Shift snaps to the nearer multiple of 15, with ties going to the lower
						// one. For 40 degrees, front is 45 and back is 30, so the result is 45.
						// For 37 degrees, 45 is 8 away and 30 is 7 away, so the result is 30. For
						// -37 degrees, the % result is -7, giving -15 and -30, and the result is
						// -30.
						if (bShiftPressed)
						{
							// Limit rotation steps to 15 degrees
							double dAngleFront = m_dAngle - m_dAngle%15 + 15;
							double dAngleBack = m_dAngle - m_dAngle%15;

							if (Math.Abs(m_dAngle - dAngleFront) < Math.Abs(m_dAngle - dAngleBack))
								m_dAngle = dAngleFront;
							else
								m_dAngle = dAngleBack;
						}

						SetCurrentValue(AnnotationBase.RotateAngleProperty, m_dAngle);

						// A RotatedByUser handler may set CancelRendering. In that case flag 32768
						// is OR-ed into the id passed to ChildPropertyChanged.
						bool bCanceled = false;
						uint iPropId = 0;
						if (RotatedByUser != null)
						{
							RotatedByUserEventArgs args = new RotatedByUserEventArgs();
							args.Annotation = this;
							args.CancelRendering = bCanceled;
							args.NewAngle = m_dAngle;
							RotatedByUser(this, args);
							bCanceled = args.CancelRendering;
						}
						if (bCanceled)
							iPropId |= 32768u;

						ChildPropertyChanged(this, this, iPropId);
					}
					else if (m_eSelectedState == SelectedState.Resizing && m_iMouseOverResizeNibIndexMouseDown >= 0 && iOvercase != -1)
					{
						// Each offset belongs to one box edge: Down to edge 0-1, Right to edge
						// 0-2, Left to edge 1-3 and Up to edge 2-3. Offsets left at zero leave
						// their edge in place.
						float offsetLeft = 0.0f;
						float offsetRight = 0.0f;
						float offsetUp = 0.0f;
						float offsetDown = 0.0f;

						float fW15 = 0.0f;
						float fH15 = 0.0f;

						if (iOvercase == 0)
						{
							// Half the width and height of the box as it was at press time.
							fW15 = m_renderSizeBoxMouseDown0.Width/2;
							fH15 = m_renderSizeBoxMouseDown0.Height/2;
						}
						else if (iOvercase == 1)
						{
							fW15 = m_renderSizeBoxMouseDown1.Width/2;
							fH15 = m_renderSizeBoxMouseDown1.Height/2;
						}


						// Corner nibs 0 to 3 move their two adjacent edges. Edge nibs 4 to 7 move
						// one edge, or with Shift also the opposite edge by the same amount.
						switch (m_iMouseOverResizeNibIndexMouseDown)
						{
							case 0:
								{
									if (bShiftPressed) // Save aspect ratio when pressing shift
									{
										// With Shift, the pointer's shift along the half-diagonal
										// is split between the two edges in the box's proportions.
										// For half sizes 30 and 40, fLen is 50, and fDiag 10 gives
										// a vertical offset of 8 and a horizontal offset of 6,
										// which keeps the 3:4 ratio.
										float fLen =
											(float) Math.Sqrt(fW15*fW15 + fH15*fH15); // Distance between center of box and corner
										float fDiag = CalcDiagonalDeltaFromCornerToCurrentMousePosition(aRenderCornersOnMouseDown[0],
											fMouseX, fMouseY, fLen, pnBoxCenterOnMouseDown);

										offsetDown = fDiag*fH15/fLen;
										offsetRight = fW15*fDiag/fLen;
									}
									else
									{
										// Without Shift, each adjacent edge follows the pointer on
										// its own, measured from that edge's midpoint against its
										// half size.
										offsetDown = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[0],
											aRenderCornersOnMouseDown[1], fMouseX, fMouseY, fH15, pnBoxCenterOnMouseDown);
										offsetRight = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[0],
											aRenderCornersOnMouseDown[2], fMouseX, fMouseY, fW15, pnBoxCenterOnMouseDown);
									}
								}
								break;
							case 1:
								{
									if (bShiftPressed) // Save aspect ratio when pressing shift
									{
										float fLen =
											(float) Math.Sqrt(fW15*fW15 + fH15*fH15); // Distance between center of box and corner
										float fDiag = CalcDiagonalDeltaFromCornerToCurrentMousePosition(aRenderCornersOnMouseDown[1],
											fMouseX, fMouseY, fLen, pnBoxCenterOnMouseDown);

										offsetDown = fDiag*fH15/fLen;
										offsetLeft = fW15*fDiag/fLen;
									}
									else
									{
										offsetDown = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[0],
											aRenderCornersOnMouseDown[1], fMouseX, fMouseY, fH15, pnBoxCenterOnMouseDown);
										offsetLeft = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[1],
											aRenderCornersOnMouseDown[3], fMouseX, fMouseY, fW15, pnBoxCenterOnMouseDown);
									}
								}
								break;
							case 2:
								{
									if (bShiftPressed) // Save aspect ratio when pressing shift
									{
										float fLen =
											(float) Math.Sqrt(fW15*fW15 + fH15*fH15); // Distance between center of box and corner
										float fDiag = CalcDiagonalDeltaFromCornerToCurrentMousePosition(aRenderCornersOnMouseDown[2],
											fMouseX, fMouseY, fLen, pnBoxCenterOnMouseDown);

										offsetUp = fDiag*fH15/fLen;
										offsetRight = fW15*fDiag/fLen;
									}
									else
									{
										offsetUp = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[2],
											aRenderCornersOnMouseDown[3], fMouseX, fMouseY, fH15, pnBoxCenterOnMouseDown);
										offsetRight = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[0],
											aRenderCornersOnMouseDown[2], fMouseX, fMouseY, fW15, pnBoxCenterOnMouseDown);
									}
								}
								break;
							case 3:
								{
									if (bShiftPressed) // Save aspect ratio when pressing shift
									{
										float fLen =
											(float) Math.Sqrt(fW15*fW15 + fH15*fH15); // Distance between center of box and corner
										float fDiag = CalcDiagonalDeltaFromCornerToCurrentMousePosition(aRenderCornersOnMouseDown[3],
											fMouseX, fMouseY, fLen, pnBoxCenterOnMouseDown);

										offsetUp = fDiag*fH15/fLen;
										offsetLeft = fW15*fDiag/fLen;
									}
									else
									{
										offsetUp = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[2],
											aRenderCornersOnMouseDown[3], fMouseX, fMouseY, fH15, pnBoxCenterOnMouseDown);
										offsetLeft = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[1],
											aRenderCornersOnMouseDown[3], fMouseX, fMouseY, fW15, pnBoxCenterOnMouseDown);
									}
								}
								break;
							case 4:
								{
									// With Shift, the opposite edge gets the same offset, so the
									// box grows or shrinks evenly around its center.
									offsetDown = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[0],
										aRenderCornersOnMouseDown[1], fMouseX, fMouseY, fH15, pnBoxCenterOnMouseDown);
									if (bShiftPressed)
										offsetUp = offsetDown;
								}
								break;
							case 5:
								{
									offsetLeft = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[1],
										aRenderCornersOnMouseDown[3], fMouseX, fMouseY, fW15, pnBoxCenterOnMouseDown);
									if (bShiftPressed)
										offsetRight = offsetLeft;
								}
								break;
							case 6:
								{
									offsetUp = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[2],
										aRenderCornersOnMouseDown[3], fMouseX, fMouseY, fH15, pnBoxCenterOnMouseDown);
									if (bShiftPressed)
										offsetDown = offsetUp;
								}
								break;
							case 7:
								{
									offsetRight = CalcDeltaFromCenterOfEdgeToCurrentMousePosition(aRenderCornersOnMouseDown[0],
										aRenderCornersOnMouseDown[2], fMouseX, fMouseY, fW15, pnBoxCenterOnMouseDown);
									if (bShiftPressed)
										offsetLeft = offsetRight;
								}
								break;
						}

						// The new size and location are always computed from the press-time
						// copies; the location copy is passed for two parameters. The true flag
						// differs from the false used when moving the whole box.
						if (iOvercase == 0)
						{
							AdjustSizeAndLocation(m_pnRenderLocationCoordOnMouseDown0, m_aMouseDownRenderCorners0,
								m_renderSizeBoxMouseDown0, m_pnRenderBoxCenterMouseDown0, m_pnRenderLocationCoordOnMouseDown0, offsetDown,
								offsetLeft, offsetUp, offsetRight, true);
						}
						else if (iOvercase == 1)
						{
							AdjustSizeAndLocation(m_pnRenderLocationCoordOnMouseDown1, m_aMouseDownRenderCorners1,
								m_renderSizeBoxMouseDown1, m_pnRenderBoxCenterMouseDown1, m_pnRenderLocationCoordOnMouseDown1, offsetDown,
								offsetLeft, offsetUp, offsetRight, true);
						}
					}
					else if (m_eSelectedState == SelectedState.AdjustingAnchor && iOvercase != -1)
					{
						// Remove mousedown offset from location
						Vector2 ptMouseDown;
						// ptMouseDown is how far the press point lay from the location.
						// Subtracting it from the pointer gives where the location point would be
						// if moved with the pointer. For a press at (105,100) with location
						// (100,100), pointer (120,110) gives (115,110).
						ptMouseDown.X = m_pnMouseDownCoord.X - pnLocCoordOnMouseDown.X;
						ptMouseDown.Y = m_pnMouseDownCoord.Y - pnLocCoordOnMouseDown.Y;
						float ptx = fMouseX - ptMouseDown.X;
						float pty = fMouseY - ptMouseDown.Y;

						// Set edge vectors for projection calculations
						Vector2 vMDEdgeRight;
						// The edges of the press-time box start at corner 2: toward corner 3 for x
						// and toward corner 0 for y. They are the axes onto which the moved point
						// is projected.
						vMDEdgeRight.X = aRenderCornersOnMouseDown[3].X - aRenderCornersOnMouseDown[2].X;
						vMDEdgeRight.Y = aRenderCornersOnMouseDown[3].Y - aRenderCornersOnMouseDown[2].Y;
						Vector2 vMDEdgeYDown;
						vMDEdgeYDown.X = aRenderCornersOnMouseDown[0].X - aRenderCornersOnMouseDown[2].X;
						vMDEdgeYDown.Y = aRenderCornersOnMouseDown[0].Y - aRenderCornersOnMouseDown[2].Y;
						Vector2 vMD_Mt;
						vMD_Mt.X = ptx - aRenderCornersOnMouseDown[2].X;
						vMD_Mt.Y = pty - aRenderCornersOnMouseDown[2].Y;

						// Do calculate anchor projections for x and y axis
						float fProy = Tools2D.CalculateScalarVectorProjection(vMD_Mt, vMDEdgeRight);
						float fProyY = Tools2D.CalculateScalarVectorProjection(vMD_Mt, vMDEdgeYDown);

						// The anchor x is the projection onto edge 2-3. The anchor y is 1 minus
						// the projection onto edge 2-0, so y is counted from the opposite end of
						// that edge.
						m_pnAnchor.m_dX = fProy;
						m_pnAnchor.m_dY = (1 - fProyY);
						m_pnAnchor.UpdateDPValues();

						// When secondary dragging includes the anchor, the location also follows
						// the pointer, using the method that fits its coordinate system. Screen
						// and relative offsets add the raw pointer delta to the press-time copies.
						if (m_bAllowSecondaryDragging == MultipleMouseMoveObjects.Anchor ||
							m_bAllowSecondaryDragging == MultipleMouseMoveObjects.AnchorAndTarget)
						{
							if (m_locationCoordSystem == CoordinateSystem.AxisValues)
								MoveValueLocationByUser(fMouseX, fMouseY, pnLocCoordOnMouseDown.ToPointFloat());
							else if (m_locationCoordSystem == CoordinateSystem.Screen)
							{
								m_pnLocationScreenCoords.m_dX = m_pnScreenLocationOnMouseDown.X + (fMouseX - m_pnMouseDownCoord.X);
								m_pnLocationScreenCoords.m_dY = m_pnScreenLocationOnMouseDown.Y + (fMouseY - m_pnMouseDownCoord.Y);
								m_pnLocationScreenCoords.UpdateDPValues();
							}
							else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
							{
								m_pnLocationRelativeOffset.m_dX = m_pnRelativeOffsetOnMouseDown.X + (fMouseX - m_pnMouseDownCoord.X);
								m_pnLocationRelativeOffset.m_dY = m_pnRelativeOffsetOnMouseDown.Y + (fMouseY - m_pnMouseDownCoord.Y);
								m_pnLocationRelativeOffset.UpdateDPValues();
							}
						}

						// The event carries the new anchor and the anchor copied at press time. A
						// cancel sets flag 32768 in the same way as rotation.
						bool bCanceled = false;
						uint iPropId = 0;
						if (AnchorAdjustedByUser != null)
						{
							AnchorAdjustedByUserEventArgs args = new AnchorAdjustedByUserEventArgs();
							args.Annotation = this;
							args.CancelRendering = bCanceled;
							args.NewAnchor = (new PointFloat((float) m_pnAnchor.m_dX, (float) m_pnAnchor.m_dY)).ToChartType();
							args.OldAnchor = m_pnAnchorOnMouseDown.ToPointFloat();
							AnchorAdjustedByUser(this, args);
							bCanceled = args.CancelRendering;
						}
						if (bCanceled)
							iPropId |= 32768u;

						ChildPropertyChanged(this, this, iPropId);
					}
					// Or over edit nib
					else if (m_eSelectedState == SelectedState.MovingTarget && iOvercase != -1)
					{
						// Calc MD offset
						PointFloat ptMouseDown;
						// ptMouseDown is the press point's offset from the target.
						// MoveTargetLocationByUser gets it so that the target keeps that grab
						// offset instead of jumping to the pointer.
						ptMouseDown.X = m_pnMouseDownCoord.X - pnTargetCoordOnMouseDown.X;
						ptMouseDown.Y = m_pnMouseDownCoord.Y - pnTargetCoordOnMouseDown.Y;

						MoveTargetLocationByUser(fMouseX, fMouseY, ptMouseDown.ToChartType());

						bool bCanceled = false;
						uint iPropId = 0;
						RaiseTargetChangedByUserEvent(ref bCanceled);
						if (bCanceled)
							iPropId |= 32768u;

						ChildPropertyChanged(this, this, iPropId);
					}
				} // Resizing during drag

				// The wheel delta is truncated to int and is only handled in the IdleOver or
				// Release states while selected.
				int iDelta = (int) eventArgs.Delta;

				// Check wheel state
				if (m_interactionState == InteractionState.IdleOver ||
					m_interactionState == InteractionState.Release)
				{
					HandleWheelStateChanged(iDelta, eventType);
				}
			}

			if (eventType == UserInteractiveDeviceEventType.ButtonUp)
			{
				// Releasing any button clears the nib index and edit mode. A selected annotation
				// returns here, so a release never reaches the whole-object move below.
				m_iMouseOverResizeNibIndex = -1;
				m_iMouseOverResizeNibIndexMouseDown = -1;
				m_eSelectedState = SelectedState.Idle;

				if (m_bSelected)
					return bRet;
			}

			// If is dragged and moving
			if (m_interactionState == InteractionState.Drag && limitStateHandler == false)
			{
				// A whole-object move starts only when no nib edit is active, so a drag begun on a
				// nib never moves the annotation instead.
				if (m_eSelectedState == SelectedState.Idle || m_eSelectedState == SelectedState.Moving)
				{
					m_eSelectedState = SelectedState.Moving;
					bRet = true;

					bool bLimitResize = false;

					if (m_bAllowDragging)
					{
						// AnnotationXY sized by axis-value boundaries is moved through
						// AdjustSizeAndLocation, because its location and size come from the box
						// edges.
						if (this is AnnotationXY && ((AnnotationXY) this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
							bLimitResize = true;

						if (bLimitResize)
						{
							if (iOvercase == 0)
							{
								// Each pair of opposite edges gets offsets of equal size and
								// opposite sign, in the order Down, Left, Up, Right. This is
								// unlike the Shift edge resize above, which gives both edges the
								// same sign. A drag of (+5,+3) passes -3, 5, 3, -5.
								AdjustSizeAndLocation(m_pnRenderLocationCoordOnMouseDown0, m_aMouseDownRenderCorners0,
									m_renderSizeBoxMouseDown0, m_pnRenderBoxCenterMouseDown0, m_pnRenderLocationCoordOnMouseDown0,
									-m_iMouseMoveOffsetFromDownY,
									m_iMouseMoveOffsetFromDownX,
									m_iMouseMoveOffsetFromDownY,
									-m_iMouseMoveOffsetFromDownX, false);
							}
							else if (iOvercase == 1)
							{
								AdjustSizeAndLocation(m_pnRenderLocationCoordOnMouseDown1, m_aMouseDownRenderCorners1,
									m_renderSizeBoxMouseDown1, m_pnRenderBoxCenterMouseDown1, m_pnRenderLocationCoordOnMouseDown1,
									-m_iMouseMoveOffsetFromDownY,
									m_iMouseMoveOffsetFromDownX,
									m_iMouseMoveOffsetFromDownY,
									-m_iMouseMoveOffsetFromDownX, false);
							}
						} // Resize
						else
						{
							// Check the location systems
							bool bCanceled = false;
							uint iPropId = 0;
							// The location is updated in its own coordinate system. Screen and
							// relative offsets become the press-time copy plus the drag offset.
							// Each branch then raises its matching user-change event.
							if (m_locationCoordSystem == CoordinateSystem.AxisValues)
							{
								// Can be also part of constant cast annotation
								AdjustLocationAxisValueByUser(iOvercase);

								RaiseLocationAxisValuesChangedByUserEvent(ref bCanceled);
							}
							else if (m_locationCoordSystem == CoordinateSystem.Screen)
							{
								m_pnLocationScreenCoords.m_dX = m_iMouseMoveOffsetFromDownX + m_pnScreenLocationOnMouseDown.X;
								m_pnLocationScreenCoords.m_dY = m_iMouseMoveOffsetFromDownY + m_pnScreenLocationOnMouseDown.Y;
								m_pnLocationScreenCoords.UpdateDPValues();

								if (LocationScreenCoordinatesChangedByUser != null)
								{
									LocationScreenCoordinatesChangedByUserEventArgs args =
										new LocationScreenCoordinatesChangedByUserEventArgs();
									args.Annotation = this;
									args.CancelRendering = bCanceled;
									args.X = (float) m_pnLocationScreenCoords.m_dX;
									args.Y = (float) m_pnLocationScreenCoords.m_dY;
									LocationScreenCoordinatesChangedByUser(this, args);
									bCanceled = args.CancelRendering;
								}
							}
							else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
							{
								m_pnLocationRelativeOffset.m_dY = m_iMouseMoveOffsetFromDownY + m_pnRelativeOffsetOnMouseDown.Y;
								m_pnLocationRelativeOffset.m_dX = m_iMouseMoveOffsetFromDownX + m_pnRelativeOffsetOnMouseDown.X;
								m_pnLocationRelativeOffset.UpdateDPValues();

								if (LocationRelativeOffsetChangedByUser != null)
								{
									LocationRelativeOffsetChangedByUserEventArgs args = new LocationRelativeOffsetChangedByUserEventArgs();
									args.Annotation = this;
									args.CancelRendering = bCanceled;
									args.X = (float) m_pnLocationRelativeOffset.m_dX;
									args.Y = (float) m_pnLocationRelativeOffset.m_dY;
									LocationRelativeOffsetChangedByUser(this, args);
									bCanceled = args.CancelRendering;
								}
							}

							// A handler that set CancelRendering makes this update carry flag
							// 32768 in ChildPropertyChanged.
							if (bCanceled)
								iPropId |= 32768u;

							ChildPropertyChanged(this, this, iPropId);
						}
					}
				}
			} // End drag

			// Returns the base handler's answer unless one of the branches above set or returned
			// another value.
			return bRet;
		}
	}
}
