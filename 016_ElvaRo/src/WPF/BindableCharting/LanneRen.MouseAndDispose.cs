/*
 * Routes WPF mouse input (wheel, move, down, up, click, double-click, enter and leave) to the
 * chart's scroll bars and to the view selected by m_chartType, and releases the chart's resources
 * on disposal. The pointer handlers return at once when disposed. When user interaction is
 * disabled they skip the view dispatch and only call the matching SortedOut* handler; otherwise
 * they convert the WPF args to UserInteractiveDeviceEventArgs, store the position with
 * SetUserInteractiveDevicePosition and dispatch through
 * HandleUserInteractiveDeviceEventOnActiveView. Capture and release calls are bracketed by
 * m_bMouseCaptureChanging, so a MouseLeave raised during them is deferred and replayed at the end
 * of OnMouseUp. DisposeCommon and DisposeDevices free owned objects only when Disposing is true,
 * but null their references in both cases.
 */
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Diag;
using ElvaRo.WPF.BindableCharting.Printing;
using System;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using InternalEnums = ElvaRo.Common.InternalEnums;
namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Does nothing when disposed, when interaction is disabled, or when m_bWheelRequiresFocus
		/// is set and the chart lacks focus. Otherwise every scroll bar sees the wheel first, then
		/// the active view, and the chart is invalidated only if the view reports a change.
		/// </summary>
		private void LanneRen_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice || (m_chartOptions.m_bWheelRequiresFocus && !this.IsFocused))
			{
				return;
			}
			UserInteractiveDeviceEventArgs userDeviceEventArgs = eventArgs.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.WheelScrolled);
			// Marking the routed event handled keeps ancestor elements from also acting on the
			// same wheel turn.
			eventArgs.Handled = true;
			foreach (HorizontalScrollBar m_listHorizontalScrollBar in m_listHorizontalScrollBars)
			{
				m_listHorizontalScrollBar.InteractiveDeviceStateChanged(userDeviceEventArgs, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, false, false);
				// Only a bar that switched into ScrollingWithWheel reports a property change; bars
				// that ignored the wheel stay silent.
				if (m_listHorizontalScrollBar.m_eState == ScrollBarBase.ScrollBarState.ScrollingWithWheel)
				{
					ChildPropertyChanged(this, m_listHorizontalScrollBar, 0x200, "");
				}
			}
			foreach (VerticalScrollBar m_listVerticalScrollBar in m_listVerticalScrollBars)
			{
				m_listVerticalScrollBar.InteractiveDeviceStateChanged(userDeviceEventArgs, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, false, false);
				if (m_listVerticalScrollBar.m_eState == ScrollBarBase.ScrollBarState.ScrollingWithWheel)
				{
					ChildPropertyChanged(this, m_listVerticalScrollBar, 0x200, "");
				}
			}
			// Stays false for a chart type without a case, so no repaint is requested then.
			bool flag = false;
			switch (m_chartType)
			{
			case ActiveView.View3D:
				flag = m_view3D.WheelScrolled(userDeviceEventArgs, this);
				break;
			case ActiveView.ViewPie3D:
				flag = m_viewPie3D.WheelScrolled(userDeviceEventArgs, this);
				break;
			case ActiveView.ViewXY:
				flag = m_viewXY.WheelScrolled(userDeviceEventArgs, this);
				break;
			case ActiveView.ViewPolar:
				flag = m_viewPolar.WheelScrolled(userDeviceEventArgs, this);
				break;
			case ActiveView.ViewSmith:
				flag = m_viewSmith.WheelScrolled(userDeviceEventArgs, this);
				break;
			}
			if (flag)
			{
				this.InvalidateVisual();
			}
		}
		/// <summary>
		/// Clears press and double-click flags, resets the active view's interacted-object state
		/// and redraws. The chart is left as if no button were held.
		/// </summary>
		private void ResetMouseState()
		{
			m_bIsMouseDown = false;
			m_bMouseDoubleClicked = false;
			// A far-off sentinel position that no real event produces, so the next OnMouseMove
			// never compares equal to it and is always dispatched to the view.
			m_d2LastUserInteractiveObjectMovePos = new Double2(-2.147483648E+09, -2.147483648E+09);
			if (m_activeView != null)
			{
				m_activeView.ResetInteractedObjectState();
			}
			DrawChart();
		}
		/// <summary>
		/// A leave raised while capture is being taken or released is only recorded; OnMouseUp
		/// replays it once capture handling is done, so interaction state is not reset mid-capture.
		/// </summary>
		private void LanneRen_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (m_bMouseCaptureChanging)
			{
				m_bFireMouseLeaveEvent = true;
			}
			else
			{
				this.OnMouseLeave();
			}
		}
		/// <summary>
		/// Snapshots the button state at the moment of leaving. With no button held the state is
		/// reset at once; with a button held (a drag leaving the chart) the state is kept and the
		/// next MouseEnter decides.
		/// </summary>
		private void OnMouseLeave()
		{
			m_bMouseIsOver = false;
			m_mouseEventArgsAtLeave = true;
			// A fresh MouseEventArgs on the primary mouse device samples its current buttons for
			// the snapshot.
			m_mouseStateAtLeave = new InteractiveDeviceButtonState(new System.Windows.Input.MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount).ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.Moved));
			if (!m_mouseStateAtLeave.IsAnyButtonDown())
			{
				this.ResetMouseState();
			}
		}
		/// <summary>
		/// Acts only if a leave was recorded. If the buttons match the leave snapshot and none is
		/// held, state is reset; if they match with a button still held, the drag continues
		/// untouched; if they differ (a button was pressed or released outside the chart), state is
		/// reset and the mismatch is logged.
		/// </summary>
		private void LanneRen_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			CoordXY coordXY = e.GetPosition(this).ToCoordXY();
			InteractiveDeviceButtonState interactiveDeviceButtonState = new InteractiveDeviceButtonState(e.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.Moved));
			new PointFloat((float)coordXY.X, (float)coordXY.Y);
			m_bMouseIsOver = true;
			if (!m_mouseEventArgsAtLeave)
			{
				return;
			}
			m_mouseEventArgsAtLeave = false;
			if (m_mouseStateAtLeave == interactiveDeviceButtonState)
			{
				if (!interactiveDeviceButtonState.IsAnyButtonDown())
				{
					this.ResetMouseState();
				}
			}
			else
			{
				this.ResetMouseState();
				DbgOut.Log("MouseEnter: mouse state unequal");
			}
		}
		/// <summary>
		/// Stores the flow-adjusted position as the current coordinate (not the down coordinate),
		/// then forwards the event and its type to the one view named by m_chartType; other chart
		/// types are ignored.
		/// </summary>
		private void HandleUserInteractiveDeviceEventOnActiveView(UserInteractiveDeviceEventArgs userEventArgs)
		{
			this.SetUserInteractiveDevicePosition(userEventArgs);
			switch (m_chartType)
			{
			case ActiveView.ViewXY:
				m_viewXY.InteractiveDeviceStateChanged(userEventArgs, userEventArgs.EventType, this);
				break;
			case ActiveView.ViewPolar:
				m_viewPolar.InteractiveDeviceStateChanged(userEventArgs, userEventArgs.EventType, this);
				break;
			case ActiveView.ViewSmith:
				m_viewSmith.InteractiveDeviceStateChanged(userEventArgs, userEventArgs.EventType, this);
				break;
			case ActiveView.View3D:
				m_view3D.InteractiveDeviceStateChanged(userEventArgs, userEventArgs.EventType, this);
				break;
			case ActiveView.ViewPie3D:
				m_viewPie3D.InteractiveDeviceStateChanged(userEventArgs, userEventArgs.EventType, this);
				break;
			}
		}
		/// <summary>
		/// The first move after a capture change clears m_bMouseCaptureChanging and is marked
		/// handled. If a manipulation was handled or inertia was running, this move is not
		/// dispatched and only clears both flags, so later moves are processed normally.
		/// </summary>
		protected override void OnMouseMove(System.Windows.Input.MouseEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			if (m_bMouseCaptureChanging)
			{
				m_bMouseCaptureChanging = false;
				eventArgs.Handled = true;
			}
			if (m_bManipulationInertia || m_bManipulationHandled)
			{
				DbgOut.LogFormat("{0} OnMouseMove() / manipulating", DateTime.Now.ToString());
				m_bManipulationInertia = false;
				m_bManipulationHandled = false;
			}
			else if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				SortedOutMouseMove(eventArgs);
			}
			else
			{
				UserInteractiveDeviceEventArgs userEventArgs = eventArgs.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.Moved);
				this.SetUserInteractiveDevicePosition(userEventArgs);
				// Moves whose position did not change skip the view. Example: two moves at (120,
				// 40) in a row; the second only reaches SortedOutMouseMove.
				if (m_d2UserInteractiveDeviceEventCoord == m_d2LastUserInteractiveObjectMovePos)
				{
					SortedOutMouseMove(eventArgs);
				}
				else
				{
					m_d2LastUserInteractiveObjectMovePos = m_d2UserInteractiveDeviceEventCoord;
					HandleUserInteractiveDeviceEventOnActiveView(userEventArgs);
					SortedOutMouseMove(eventArgs);
				}
			}
		}
		/// <summary>
		/// True only when the container holds a point for pointId and it equals currentPoint; an
		/// unknown id gives false.
		/// </summary>
		private bool IsSamePoint(PointFloat currentPoint, uint pointId)
		{
			PointFloat point = default(PointFloat);
			return m_touchPointContainer.GetPoint(pointId, ref point) && point == currentPoint;
		}
		/// <summary>
		/// Raises the public down event, marks it handled and takes focus before checking whether
		/// interaction is allowed, so focus-gated wheel input works after any press. With
		/// interaction allowed it stores the args, records the down coordinate and captures the
		/// mouse so moves and the release outside the chart still arrive here.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			m_eLastMouseEvent = ElvaRo.Common.InternalEnums.EnumLastMouseEvent.Down;
			RaiseMouseDownEvent(eventArgs);
			eventArgs.Handled = true;
			this.Focus();
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				SortedOutMouseDown(eventArgs);
				return;
			}
			m_eventArgsForPointerPressed = eventArgs;
			UserInteractiveDeviceEventArgs userEventArgs = eventArgs.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.ButtonDown);
			this.SetUserInteractiveDevicePosition(userEventArgs, down: true);
			if (!this.IsMouseCaptured)
			{
				m_bMouseCaptureChanging = true;
				this.CaptureMouse();
				m_bMouseCaptureChanging = false;
			}
			// Only a single press arms the click. Example: the second press of a double click has
			// ClickCount 2, so m_bIsMouseDown is false and the following release raises no
			// MouseClick.
			m_bIsMouseDown = (eventArgs.ClickCount == 1);
			this.HandleUserInteractiveDeviceEventOnActiveView(userEventArgs);
			SortedOutMouseDown(eventArgs);
		}
		/// <summary>
		/// Ends every axis scaling continuation first, whether or not interaction is allowed. Then
		/// it releases capture, runs the click logic, raises the public up event, dispatches to the
		/// view, opens the context menu for the secondary button and replays a deferred leave.
		/// </summary>
		protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			m_eLastMouseEvent = ElvaRo.Common.InternalEnums.EnumLastMouseEvent.Up;
			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX axis in m_viewXY.m_listXAxes)
				{
					// Any axis with a non-zero continuation is returned to None and its mouse
					// action to Idle.
					if (axis.m_scalingContinuation != 0)
					{
						axis.m_scalingContinuation = AxisXYBase.ScalingContinuationEnum.None;
						axis.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
					}
				}
			}
			if (m_viewXY.m_listYAxes != null)
			{
				foreach (AxisY axis2 in m_viewXY.m_listYAxes)
				{
					if (axis2.m_scalingContinuation != 0)
					{
						axis2.m_scalingContinuation = AxisXYBase.ScalingContinuationEnum.None;
						axis2.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
					}
				}
			}
			m_eventArgsForPointerReleased = eventArgs;
			UserInteractiveDeviceEventArgs userDeviceEventArgs = eventArgs.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.ButtonUp);
			// Capture is released only when no button remains pressed; releasing one of two held
			// buttons keeps capture.
			if (this.IsMouseCaptured && !userDeviceEventArgs.IsAnyButtonPressed())
			{
				m_bMouseCaptureChanging = true;
				this.ReleaseMouseCapture();
				m_bMouseCaptureChanging = false;
			}
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				SortedOutMouseUp(eventArgs);
				return;
			}
			this.SetUserInteractiveDevicePosition(userDeviceEventArgs);
			SortedOutMouseUp(eventArgs);
			// The internal click handler runs first; the public MouseClick is raised only if it
			// left the args unhandled. Clearing the flag limits each press to at most one click.
			if (m_bIsMouseDown)
			{
				OnMouseClick(this, eventArgs);
				if (!eventArgs.Handled)
				{
					RaiseEvent(MouseClick, this, eventArgs);
				}
				m_bIsMouseDown = false;
			}
			RaiseMouseUpEvent(eventArgs);
			eventArgs.Handled = true;
			this.HandleUserInteractiveDeviceEventOnActiveView(userDeviceEventArgs);
			// The menu opens after the view has handled the release, and only when the secondary
			// button changed.
			if (userDeviceEventArgs.IsButtonChanged(UserInteractiveDeviceButton.Secondary))
			{
				this.OpenContextMenu();
			}
			// Replays a leave that arrived while capture was being released, then clears the
			// request so it fires once.
			if (m_bFireMouseLeaveEvent)
			{
				this.OnMouseLeave();
				m_bFireMouseLeaveEvent = false;
			}
		}
		/// <summary>
		/// Without a ContextMenu this does nothing; otherwise the menu is placed relative to the
		/// chart and opened.
		/// </summary>
		private void OpenContextMenu()
		{
			if (this.ContextMenu != null)
			{
				this.ContextMenu.PlacementTarget = this;
				this.ContextMenu.IsOpen = true;
			}
		}
		/// <summary>
		/// When a trial-time notice exists and the license is in Evaluation, a click inside
		/// m_rectEvalNag opens the default browser; this check runs even with interaction disabled.
		/// Afterwards the double-click flag is cleared and a ButtonClicked event is dispatched,
		/// reusing the args already converted for the notice check.
		/// </summary>
		private void OnMouseClick(object sender, MouseButtonEventArgs args)
		{
			if (m_bDisposed)
			{
				return;
			}
			UserInteractiveDeviceEventArgs userDeviceEventArgs = null;
			if (_trialTimeAllmostOverNag != null && m_license?.Status == ElvaRo.WPF.BindableCharting.LicenseStatus.Evaluation)
			{
				userDeviceEventArgs = args.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.ButtonClicked);
				if (m_rectEvalNag.Contains((float)userDeviceEventArgs.Position.X, (float)userDeviceEventArgs.Position.Y))
				{
					// Example: 5 remaining days opens the first address, 6 opens the second.
					if (m_iLastRemainingUsageDaysForEvalLicense <= 5)
					{
						OpenDefaultBrowser("https://portal.vendor.example/");
					}
					else
					{
						OpenDefaultBrowser("https://www.vendor.example/support-services/");
					}
				}
			}
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				return;
			}
			if (m_bMouseDoubleClicked)
			{
				m_bMouseDoubleClicked = false;
			}
			if (userDeviceEventArgs == null)
			{
				userDeviceEventArgs = args.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.ButtonClicked);
			}
			this.HandleUserInteractiveDeviceEventOnActiveView(userDeviceEventArgs);
		}
		/// <summary>
		/// Sets m_bMouseDoubleClicked, which the next click or ResetMouseState clears, then
		/// dispatches ButtonDoubleClicked before the SortedOut handler.
		/// </summary>
		protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				SortedOutMouseDoubleClick(eventArgs);
				return;
			}
			m_bMouseDoubleClicked = true;
			UserInteractiveDeviceEventArgs userEventArgs = eventArgs.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.ButtonDoubleClicked);
			this.HandleUserInteractiveDeviceEventOnActiveView(userEventArgs);
			SortedOutMouseDoubleClick(eventArgs);
		}
		/// <summary>
		/// Mirrors X for RightToLeft layouts as client width minus X; Y is kept. Example: width 800
		/// and X 100 give 700. With down set it writes the down coordinate, otherwise the current
		/// one, and it returns the same point.
		/// </summary>
		internal Double2 SetUserInteractiveDevicePosition(UserInteractiveDeviceEventArgs eventArgs, bool down = false)
		{
			double x;
			if (this.FlowDirection == FlowDirection.RightToLeft)
			{
				x = (double)m_iClientSizeW - eventArgs.Position.X;
			}
			else
			{
				x = eventArgs.Position.X;
			}
			if (down)
			{
				m_d2UserInteractiveDeviceDownEventCoord = new Double2(x, eventArgs.Position.Y);
			}
			else
			{
				m_d2UserInteractiveDeviceEventCoord = new Double2(x, eventArgs.Position.Y);
			}
			return new Double2(x, eventArgs.Position.Y);
		}
		/// <summary>
		/// With Disposing true it unhooks events, stops timers, disposes owned objects and clears
		/// lists, skipping any that are null. With false it only resets device fields through
		/// DisposeDevices(false). Both paths then null the references.
		/// </summary>
		private void DisposeCommon(bool Disposing)
		{
			m_stopWatchUpdateManipulationDeltaInterval = null;
			if (Disposing)
			{
				CustomWeakEventManager.RemoveListener(this);
				if (m_eventWaitForRenderToFinish != null)
				{
					// Signalling before disposing releases any thread still waiting on the event
					// instead of leaving it blocked.
					m_eventWaitForRenderToFinish.Set();
					m_eventWaitForRenderToFinish.Dispose();
					m_eventWaitForRenderToFinish = null;
				}
				if (m_renderingStateLock != null)
				{
					// The state change is made under its lock; the lock object itself is nulled
					// later in this method.
					lock (m_renderingStateLock)
					{
						m_renderingState = RenderingState.DrawingDisabled;
					}
				}
				// Zeroing the handle after freeing keeps a later pass from freeing it again.
				if (ShcoreDLL != IntPtr.Zero)
				{
					RenderingEngineBase.FreeLibrary(ShcoreDLL);
					ShcoreDLL = IntPtr.Zero;
				}
				if (_academicNag != null)
				{
					_academicNag.Dispose();
					_academicNag = null;
				}
				if (_trialTimeAllmostOverNag != null)
				{
					_trialTimeAllmostOverNag.Dispose();
					_trialTimeAllmostOverNag = null;
				}
				if (_evaluationNag != null)
				{
					_evaluationNag.Dispose();
					_evaluationNag = null;
				}
				if (_licensingNag != null)
				{
					_licensingNag.Dispose();
					_licensingNag = null;
				}
				if (_subscriptionExpiredNag != null)
				{
					_subscriptionExpiredNag.Dispose();
					_subscriptionExpiredNag = null;
				}
				// A static event keeps its subscribers reachable, so the handler is removed here.
				Microsoft.Win32.SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
				// The window hook is removed only when both the source and the hook exist.
				if (m_hookToWndProc != null && m_hWndSource != null)
				{
					m_hWndSource.RemoveHook(m_hookToWndProc);
					m_hWndSource = null;
					m_hookToWndProc = null;
				}
				if (m_listDrawedAnnotations != null)
				{
					m_listDrawedAnnotations.DisposeAllAndClear();
				}
				if (m_listAnnotationFrontSeries != null)
				{
					m_listAnnotationFrontSeries.DisposeAllAndClear();
				}
				if (m_listAnnotationBehindSeries != null)
				{
					m_listAnnotationBehindSeries.DisposeAllAndClear();
				}
				// Each call stops the timer, detaches its handler and nulls the field through the
				// ref.
				this.ReleaseTimer(ref m_tDrawTimer, DrawChartFromDealayedSystem);
				this.ReleaseTimer(ref m_timerRenderDeviceRecreater, m_timerRenderDeviceRecreater_Tick);
				this.ReleaseTimer(ref m_timerResizeUpdate, m_timerResizeUpdate_Tick);
				this.ReleaseTimer(ref m_timerErrorPending, m_timerErrorPending_Tick);
				this.ReleaseTimer(ref m_effectControllerTimer, m_effectControllerTimer_Tick);
				this.ReleaseTimer(ref m_scalingTimer, ScalingTimerTickEventHandler);
				if (m_annotationMapPowered != null)
				{
					m_annotationMapPowered.Dispose();
				}
				// GPU-side objects and draw data are freed before the chart leaves its manager and
				// before the engines go in DisposeDevices.
				FreeDeviceRecreateDirectXObjects(ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing);
				FreeAllDrawData(engineChanging: false);
				if (m_chartManager != null)
				{
					m_chartManager.RemoveChart(this);
				}
				this.DisposeTexture(ref m_renderTargetTextureEnhancedAA);
				if (m_effectStopWatch != null)
				{
					m_effectStopWatch.Stop();
				}
				if (m_fillBackground != null)
				{
					m_fillBackground.Dispose();
				}
				if (m_fillBlinkOnMap != null)
				{
					m_fillBlinkOnMap.Dispose();
				}
				if (m_fillBlinkOnPolarSector != null)
				{
					m_fillBlinkOnPolarSector.Dispose();
				}
				if (m_fillBlinkOnPolygon != null)
				{
					m_fillBlinkOnPolygon.Dispose();
				}
				// Each queued entry has its delegate and every parameter nulled under the queue's
				// lock before the queue is cleared.
				if (m_qDelegateEventsAfterDraw != null)
				{
					lock (m_qDelegateEventsAfterDraw)
					{
						foreach (DelegateListEntry item in m_qDelegateEventsAfterDraw)
						{
							item.m_deleg = null;
							if (item.m_aParams != null)
							{
								int num = item.m_aParams.Length;
								for (int i = 0; i < num; i++)
								{
									item.m_aParams[i] = null;
								}
							}
						}
						m_qDelegateEventsAfterDraw.Clear();
					}
				}
				// Each scroll bar is disposed in index order, then the list is cleared; the field
				// itself is nulled after this block.
				if (m_listHorizontalScrollBars != null)
				{
					int count = m_listHorizontalScrollBars.Count;
					for (int j = 0; j < count; j++)
					{
						m_listHorizontalScrollBars[j].Dispose();
					}
					m_listHorizontalScrollBars.Clear();
				}
				if (m_listVerticalScrollBars != null)
				{
					int count = m_listVerticalScrollBars.Count;
					for (int j = 0; j < count; j++)
					{
						m_listVerticalScrollBars[j].Dispose();
					}
					m_listVerticalScrollBars.Clear();
				}
				if (m_renderOptions != null)
				{
					m_renderOptions.Dispose();
				}
				if (m_scrollBarUnderDragging != null)
				{
					m_scrollBarUnderDragging.Dispose();
				}
				ResetTitlePosition();
				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_listVisibleXAxes != null)
				{
					m_listVisibleXAxes.Clear();
				}
				if (m_listVisibleYAxes != null)
				{
					m_listVisibleYAxes.Clear();
				}
				if (m_listXAxisHeight != null)
				{
					m_listXAxisHeight.Clear();
				}
				if (m_listXAxisOriginalLabelPos != null)
				{
					m_listXAxisOriginalLabelPos.Clear();
				}
				if (m_listXAxisOriginalMajorTickStyleAlingments != null)
				{
					m_listXAxisOriginalMajorTickStyleAlingments.Clear();
				}
				if (m_listXAxisOriginalMinorTickStyleAlingments != null)
				{
					m_listXAxisOriginalMinorTickStyleAlingments.Clear();
				}
				if (m_listXAxisOriginalTitleVerticalAligns != null)
				{
					m_listXAxisOriginalTitleVerticalAligns.Clear();
				}
				if (m_listXAxisOriginalUnitsVerticalAligns != null)
				{
					m_listXAxisOriginalUnitsVerticalAligns.Clear();
				}
				if (m_listXAxisOriginalVerticalAligns != null)
				{
					m_listXAxisOriginalVerticalAligns.Clear();
				}
				if (m_listYAxisWidth != null)
				{
					m_listYAxisWidth.Clear();
				}
				if (m_listMapItemNameRectangles != null)
				{
					m_listMapItemNameRectangles.Clear();
				}
				if (m_listAnnotationFrontSeriesStrings != null)
				{
					m_listAnnotationFrontSeriesStrings.DisposeAllAndClear();
				}
				if (m_listAnnotationBehindSeriesStrings != null)
				{
					m_listAnnotationBehindSeriesStrings.DisposeAllAndClear();
				}
				if (m_listMapItemNameRectangleAngles != null)
				{
					m_listMapItemNameRectangleAngles.Clear();
				}
				if (m_listMapItemNameRectangleLayers != null)
				{
					m_listMapItemNameRectangleLayers.Clear();
				}
				if (m_listGridFillRectsY != null)
				{
					m_listGridFillRectsY.Clear();
				}
				if (m_listGridFillRectsX != null)
				{
					m_listGridFillRectsX.Clear();
				}
				if (m_legendBoxLayoutCalculator != null)
				{
					m_legendBoxLayoutCalculator.Dispose();
				}
				if (m_view3D != null)
				{
					m_view3D.Dispose();
				}
				if (m_viewPie3D != null)
				{
					m_viewPie3D.Dispose();
				}
				if (m_viewPolar != null)
				{
					m_viewPolar.Dispose();
				}
				if (m_viewSmith != null)
				{
					m_viewSmith.Dispose();
				}
				if (m_viewXY != null)
				{
					m_viewXY.Dispose();
					// Removes the local ViewXY dependency property value along with disposing the
					// view.
					this.ClearValue(ViewXYProperty);
				}
				// Content is disposed only if it implements IDisposable; it is set to null further
				// down.
				if (Content is IDisposable)
				{
					(Content as IDisposable).Dispose();
				}
				if (m_CustomDynamicTheme != null)
				{
					m_CustomDynamicTheme.Dispose();
				}
				if (m_DynamicTheme != null)
				{
					m_DynamicTheme.Dispose();
				}
				if (m_imageWPF != null)
				{
					m_imageWPF.Source = null;
				}
				// The engine drops its WPF image first; the back buffer is then cleared to
				// IntPtr.Zero between Lock and Unlock, which D3DImage requires around
				// SetBackBuffer.
				if (m_d3dImageWPF != null)
				{
					if (m_rd != null)
					{
						m_rd.SetWPFImage(null);
					}
					m_d3dImageWPF.Lock();
					m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
					m_d3dImageWPF.Unlock();
				}
				if (m_canvas != null)
				{
					m_canvas.Children.Clear();
				}
				if (m_rd != null)
				{
					m_rd.SetWPFImage(null);
				}
				// Engines are released before Content is dropped and before the chart options are
				// disposed.
				DisposeDevices(Disposing);
				Content = null;
				this.ClearValue(BackgroundProperty);
				this.ClearValue(ChartBackgroundProperty);
				if (m_chartOptions != null)
				{
					m_chartOptions.Dispose();
				}
				if (m_ddFillChartStencilGDI != null)
				{
					m_ddFillChartStencilGDI.Dispose();
				}
				if (m_ddFillWholeAreaGDI != null)
				{
					m_ddFillWholeAreaGDI.Dispose();
				}
			}
			else
			{
				DisposeDevices(Disposing);
			}
			// Runs for both Disposing values, so every reference is dropped either way.
			m_timerResizeUpdate = null;
			m_listDrawedAnnotations = null;
			m_listAnnotationFrontSeries = null;
			m_listAnnotationBehindSeries = null;
			m_timerErrorPending = null;
			m_timerRenderDeviceRecreater = null;
			m_effectControllerTimer = null;
			m_scalingTimer = null;
			m_annotationMapPowered = null;
			m_activeView3D = null;
			m_activeView = null;
			m_chartManager = null;
			m_delegateDrawChart = null;
			m_destinationGraphicsPrintGDI = null;
			m_renderTargetTextureEnhancedAA = -1;
			m_effectStopWatch = null;
			m_fillBackground = null;
			m_fillBlinkOnMap = null;
			m_fillBlinkOnPolarSector = null;
			m_fillBlinkOnPolygon = null;
			m_listHorizontalScrollBars = null;
			m_listVerticalScrollBars = null;
			m_objTimeredErrorSender = null;
			m_onResizeDelegate = null;
			m_pageSettings = null;
			m_pageSettingsForVectorPrint = null;
			m_printerSettings = null;
			m_randomizer = null;
			m_renderOptions = null;
			m_scrollBarUnderDragging = null;
			m_title = null;
			m_listVisibleXAxes = null;
			m_listVisibleYAxes = null;
			m_listXAxisHeight = null;
			m_listXAxisOriginalLabelPos = null;
			m_listXAxisOriginalMajorTickStyleAlingments = null;
			m_listXAxisOriginalMinorTickStyleAlingments = null;
			m_listXAxisOriginalTitleVerticalAligns = null;
			m_listXAxisOriginalUnitsVerticalAligns = null;
			m_listXAxisOriginalVerticalAligns = null;
			m_listYAxisWidth = null;
			m_listMapItemNameRectangles = null;
			m_listAnnotationFrontSeriesStrings = null;
			m_listAnnotationBehindSeriesStrings = null;
			m_listMapItemNameRectangleAngles = null;
			m_listMapItemNameRectangleLayers = null;
			m_listGridFillRectsY = null;
			m_listGridFillRectsX = null;
			m_qDelegateEventsAfterDraw = null;
			m_aLastZoomPoints = null;
			m_aCurrentPoints = null;
			m_aLastPoints = null;
			m_legendBoxLayoutCalculator = null;
			m_CustomDynamicTheme = null;
			m_DynamicTheme = null;
			m_view3D = null;
			m_viewPie3D = null;
			m_viewPolar = null;
			m_viewSmith = null;
			m_viewXY = null;
			m_renderingStateLock = null;
			m_ActionDrawChart = null;
			m_swRenderingGap = null;
			// Map data is released with the same Disposing flag.
			DisposeMapData(Disposing);
			m_tbEngineError = null;
			m_imageWPF = null;
			m_d3dImageWPF = null;
			m_canvas = null;
			m_fontRenderType = null;
			m_fontHintText = null;
			m_license = null;
			m_chartOptions = null;
			m_stopWatchSaveFrameTimeLimiter = null;
			if (m_listEngineInitResults != null)
			{
				m_listEngineInitResults.Clear();
			}
			m_listEngineInitResults = null;
		}
		/// <summary>
		/// Stops the timer, detaches its Tick handler and nulls the caller's field; a null timer is
		/// a no-op. DispatcherTimer is not IDisposable, so there is nothing more to dispose.
		/// </summary>
		private void ReleaseTimer(ref DispatcherTimer timer, EventHandler action)
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Tick -= action;
				timer = null;
			}
		}
		/// <summary>
		/// Same as the DispatcherTimer overload, plus Dispose, since System.Timers.Timer holds
		/// resources of its own.
		/// </summary>
		private void ReleaseTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler action)
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Elapsed -= action;
				timer.Dispose();
				timer = null;
			}
		}
		/// <summary>
		/// Marks the device as not created. When Disposing, if an original engine exists, draw data
		/// and DirectX objects are freed for the current engine, m_rd is switched to the original
		/// and freed again; then stencil and fill draw data are disposed and both engines are
		/// detached from the message handler and disposed. The fields are reset in every case.
		/// </summary>
		private void DisposeDevices(bool Disposing = true)
		{
			m_deviceState = DeviceState.DeviceNotCreated;
			if (Disposing)
			{
				// Local copies are kept because the fields are nulled before the engines are
				// disposed.
				IRenderingEngine iRenderingEngine = m_rd;
				IRenderingEngine oldEng = m_OrgEngine;
				if (m_OrgEngine != null)
				{
					FreeAllDrawData(engineChanging: false);
					FreeDeviceRecreateDirectXObjects(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
					// Pointing m_rd at the original engine makes the following free calls act on
					// that engine.
					m_rd = m_OrgEngine;
				}
				FreeDeviceRecreateDirectXObjects(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
				FreeAllDrawData(engineChanging: true);
				DrawData.DisposeAndNull(ref m_ddFillChartStencil);
				DrawData.DisposeAndNull(ref m_ddFillWholeArea);
				DrawData.DisposeAndNull(ref m_ddDrawTestPattern);
				DrawData.DisposeAndNull(ref m_ddBGRoundStencil);
				m_measureString = null;
				m_rd = (m_OrgEngine = null);
				if (m_imageWPF != null)
				{
					m_imageWPF.Source = null;
				}
				if (m_reGDI != null)
				{
					m_reGDI.Dispose();
				}
				if (iRenderingEngine != null)
				{
					iRenderingEngine.EngineMessage -= m_rd_OnEngineMessage;
					iRenderingEngine.Dispose();
				}
				if (oldEng != null)
				{
					oldEng.EngineMessage -= m_rd_OnEngineMessage;
					oldEng.Dispose();
				}
			}
			// Reset in both paths so the next engine setup starts with no engine selected.
			m_iRenderEngine = -1;
			m_measureString = null;
			m_OrgEngine = null;
			m_reGDI = null;
			m_rd = null;
			m_ddFillChartStencil = null;
			m_ddFillWholeArea = null;
			m_ddDrawTestPattern = null;
			m_ddBGRoundStencil = null;
			m_maxAntiAliasLevel = null;
		}
	}
}
