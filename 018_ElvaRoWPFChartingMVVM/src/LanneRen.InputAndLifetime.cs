/*
 * Handles keyboard, wheel and mouse input for the chart control, and tears down or rebuilds its
 * rendering state on resize, unload and dispose. Each mouse handler checks for disposal and turns
 * the WPF event args into device event args. PrepareForChartInteraction records the adjusted
 * position, and OnInputActivity routes the event to whichever view m_chartType selects; scroll
 * bars receive keys and wheel events directly. Mouse down captures the mouse and mouse up releases
 * it, and m_bMouseCaptureChanging defers leave handling while capture changes hands. A resize is
 * applied at once or after a restartable DispatcherTimer, and ReleaseAssets, UnloadChart and
 * Dispose free draw data, engines and event subscriptions.
 */
using ElvaRo.Common.InternalEnums;
using global::ElvaRo.RenderingDefinitions;
using global::ElvaRo.RenderingEngine;
using global::ElvaRo.WPF.ChartingMVVM.Axes;
using global::ElvaRo.WPF.ChartingMVVM.Maps;
using global::ElvaRo.WPF.ChartingMVVM.Titles;
using global::ElvaRo.WPF.ChartingMVVM.Views;
using global::ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using global::ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using global::ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Globalization;
using global::System.IO;
using global::System.Reflection;
using global::System.Runtime.InteropServices;
using global::System.Threading;
using global::System.Timers;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Input;
using global::System.Windows.Markup;
using global::System.Windows.Media;
using global::System.Windows.Media.Imaging;
using global::System.Windows.Threading;
using global::ElvaRo.WPF.ChartingMVVM.Extensions;

namespace ElvaRo.WPF.ChartingMVVM
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
	{
		// Mouse state of the handlers below.
		internal bool m_bLcMouseDownHappened;
		/// <summary>
		/// Set to Down by OnMouseDown and to Up by OnMouseUp, so it always holds the phase of the
		/// most recent button press or release that reached a live chart.
		/// </summary>
		internal ElvaRo.Common.InternalEnums.EnumLastMouseEvent m_pointerPressState;
		/// <summary>
		/// Stored only when user interaction is allowed, because OnMouseDown returns before this
		/// assignment when it is not.
		/// </summary>
		internal MouseButtonEventArgs m_meMouseLastDown;
		/// <summary>
		/// Unlike the down args, stored on every non-disposed mouse up, before the
		/// interaction-allowed check.
		/// </summary>
		internal MouseButtonEventArgs m_meMouseLastUp;

		/// <summary>
		/// Key releases reach only the XY, 3D and Pie3D views here; polar and Smith views get
		/// nothing. Every horizontal and vertical scroll bar then receives the same key and
		/// modifiers.
		/// </summary>
		private void OnKeyUp(object o, KeyEventArgs e)
		{
			CommonKey key = ElvaRo.Common.InternalExtensions.InternalExtensions.ToCommonKey(e.Key);
			if (m_bDisposed)
			{
				return;
			}
			ModKeys buttonState = getKeyboardModifiers();
			if (m_chartType == ActiveView.ViewXY)
			{
				m_viewXY.UpdateCursorOnInputEvent(key, buttonState, KeyEventType.Up);
			}
			else if (m_chartType == ActiveView.View3D)
			{
				m_view3D.KeyStateChanged(key, buttonState, KeyEventType.Up);
			}
			else if (m_chartType == ActiveView.ViewPie3D)
			{
				m_viewPie3D.KeyStateChanged(key, buttonState, KeyEventType.Up);
			}
			// The null checks let key handling run before any scroll bar list has been created.
			if (m_listHorizontalScrollBars != null)
			{
				foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars)
				{
					horizontalScrollBar.HandleKey(key, KeyEventType.Up, buttonState);
				}
			}
			if (m_listVerticalScrollBars != null)
			{
				foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars)
				{
					verticalScrollBar.HandleKey(key, KeyEventType.Up, buttonState);
				}
			}
		}

		/// <summary>
		/// The int casts truncate toward zero, so a screen point of 10.7 becomes 10. The result
		/// stays in WPF screen units, while TranslateFromScreenPoint converts its result to pixels
		/// through DpiHelper.
		/// </summary>
		internal PointFloatXY TranslateToScreenPoint(PointFloatXY p)
		{
			Point point = PointToScreen(new Point(p.X, p.Y));
			return new PointFloatXY((float)((int)point.X), (float)((int)point.Y));
		}

		internal PointFloatXY TranslateFromScreenPoint(PointFloatXY p)
		{
			Point point = PointFromScreen(new Point(p.X, p.Y));
			return new PointFloatXY((float)DpiHelper.DipToPx(point.X, true), (float)DpiHelper.DipToPx(point.Y, false));
		}

		/// <summary>
		/// Assigning only on a change avoids a redundant dependency property write on every mouse
		/// move that reuses the same cursor.
		/// </summary>
		internal void SetCustomMouseCursor(Cursor cursor)
		{
			if (base.Cursor != cursor)
			{
				base.Cursor = cursor;
			}
		}

		/// <summary>
		/// Ignores the wheel when disposed, when device interaction is off, or when
		/// m_bWheelRequiresFocus is set and the control lacks focus. Scroll bars see the wheel
		/// first; any that ends up in Drag state is passed to amxpc. The active view then handles
		/// it, and the chart is invalidated only when the view reports a change.
		/// </summary>
		private void OnMouseWheel(object sender, MouseWheelEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice || (m_chartOptions.m_bWheelRequiresFocus && !base.IsFocused))
			{
				return;
			}
			UserInteractiveDeviceEventArgs mouseEventArgs = Extensions.ConversionExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.WheelScrolled);
			// Marking the event handled before dispatch stops WPF from bubbling the wheel to
			// parent elements, even when no view reacts.
			eventArgs.Handled = true;
			foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars)
			{
				horizontalScrollBar.InteractiveDeviceStateChanged(mouseEventArgs, UserInteractiveDeviceEventType.WheelScrolled, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, false);
				if (horizontalScrollBar.m_interactionState == UserInteractiveObject.InteractionState.Drag)
				{
					amxpc(this, horizontalScrollBar, 512u, "");
				}
			}
			foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars)
			{
				verticalScrollBar.InteractiveDeviceStateChanged(mouseEventArgs, UserInteractiveDeviceEventType.WheelScrolled, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, false);
				if (verticalScrollBar.m_interactionState == UserInteractiveObject.InteractionState.Drag)
				{
					amxpc(this, verticalScrollBar, 512u, "");
				}
			}
			bool flag = false;
			// Views not listed here leave flag false, so no redraw is requested.
			switch (m_chartType)
			{
				case ActiveView.View3D:
					flag = m_view3D.WheelScrolled(mouseEventArgs, this);
					break;
				case ActiveView.ViewPie3D:
					flag = m_viewPie3D.WheelScrolled(mouseEventArgs, this);
					break;
				case ActiveView.ViewXY:
					flag = m_viewXY.WheelScrolled(mouseEventArgs, this);
					break;
				case ActiveView.ViewPolar:
					flag = m_viewPolar.WheelScrolled(mouseEventArgs, this);
					break;
				case ActiveView.ViewSmith:
					flag = m_viewSmith.WheelScrolled(mouseEventArgs, this);
					break;
			}
			if (flag)
			{
				InvalidateVisual();
			}
		}

		/// <summary>
		/// Clears the click flags and sets the last forwarded move position to int.MinValue on both
		/// axes. No real pointer position matches that value, so the next OnMouseMove is never
		/// treated as a repeat and always reaches the view. Interaction state in the active view is
		/// reset and a frame is rendered.
		/// </summary>
		private void OnLostFocus()
		{
			m_bLcMouseDownHappened = false;
			m_bMouseDoubleClicked = false;
			m_d2LastUserInteractiveObjectMovePos = new Double2(-2147483648.0, -2147483648.0);
			if (m_activeView != null)
			{
				m_activeView.ResetInteractedObjectState();
			}
			RenderFrame();
		}

		/// <summary>
		/// A leave that arrives while capture is being taken or released is deferred: the flag
		/// makes OnMouseUp call OnLostMouse once the button is released.
		/// </summary>
		private void OnMouseLeave(object o, MouseEventArgs e)
		{
			if (m_bMouseCaptureChanging)
			{
				m_bFireMouseLeaveEvent = true;
				return;
			}
			OnLostMouse();
		}

		/// <summary>
		/// Records that the pointer left; the interaction reset happens only when the stored leave
		/// state is not empty.
		/// </summary>
		private void OnLostMouse()
		{
			m_bMouseIsOver = false;
			m_mouseEventArgsAtLeave = true;
			if (!m_mouseStateAtLeave.IsEmpty())
			{
				OnLostFocus();
			}
		}

		/// <summary>
		/// When a leave was recorded, the interaction state is reset unless the current state
		/// equals the stored one and is empty. So identical non-empty states reset, and differing
		/// states always reset.
		/// </summary>
		private void OnMouseEnter(object o, MouseEventArgs e)
		{
			CoordXY coordXY = Extensions.ConversionExtensions.ToCoordXY(e.GetPosition(this), true);
			MouseEventIdentifier mouseEventIdentifier = new MouseEventIdentifier(Extensions.ConversionExtensions.ToDeviceEventArgs(e, this, UserInteractiveDeviceEventType.Moved));
			new PointFloat((float)coordXY.X, (float)coordXY.Y);
			m_bMouseIsOver = true;
			if (m_mouseEventArgsAtLeave)
			{
				m_mouseEventArgsAtLeave = false;
				if (m_mouseStateAtLeave == mouseEventIdentifier)
				{
					if (!mouseEventIdentifier.IsEmpty())
					{
						OnLostFocus();
					}
				}
				else
				{
					OnLostFocus();
					DebugStats.Log("");
				}
			}
		}

		/// <summary>
		/// Records the non-down position, then forwards the event with its own event type to the
		/// selected view. Any other m_chartType value drops the event.
		/// </summary>
		private void OnInputActivity(UserInteractiveDeviceEventArgs mouseArgs)
		{
			PrepareForChartInteraction(mouseArgs, false);
			switch (m_chartType)
			{
				case ActiveView.View3D:
					m_view3D.InteractiveDeviceStateChanged(mouseArgs, mouseArgs.EventType, this);
					return;

				case ActiveView.ViewPie3D:
					m_viewPie3D.InteractiveDeviceStateChanged(mouseArgs, mouseArgs.EventType, this);
					return;

				case ActiveView.ViewXY:
					m_viewXY.InteractiveDeviceStateChanged(mouseArgs, mouseArgs.EventType, this);
					return;

				case ActiveView.ViewPolar:
					m_viewPolar.InteractiveDeviceStateChanged(mouseArgs, mouseArgs.EventType, this);
					return;

				case ActiveView.ViewSmith:
					m_viewSmith.InteractiveDeviceStateChanged(mouseArgs, mouseArgs.EventType, this);
					return;

				default:
					return;
			}
		}

		/// <summary>
		/// The first move after a capture change is marked handled but still processed. When amxhq
		/// or m_bManipulationHandled is set, both are cleared and this one move is discarded
		/// without calling the base handler.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs eventArgs)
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
			if (amxhq || m_bManipulationHandled)
			{
				DebugStats.LogTime("OnMouseMove() rejected @ {0}", new object[]
				{
					DateTime.Now.ToString()
				});
				amxhq = false;
				m_bManipulationHandled = false;
				return;
			}
			// Shared tail for every exit path below, so the base MouseMove event is raised for
			// subscribers in each case.
			Action handleActions = delegate()
			{
				foreach (UserInteractiveDeviceButton button in new UserInteractiveDeviceButton[]
				{
					UserInteractiveDeviceButton.Primary,
					UserInteractiveDeviceButton.Middle,
					UserInteractiveDeviceButton.Secondary,
					UserInteractiveDeviceButton.ExtendedButton1
				})
				{
					if (m_chartOptions.m_bCaptureMouse && eventArgs.IsProcessed(button))
					{
						break;
					}
				}
				base.OnMouseMove(eventArgs);
			};
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				handleActions();
				return;
			}
			UserInteractiveDeviceEventArgs mouseData = Extensions.ConversionExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.Moved);
			PrepareForChartInteraction(mouseData, false);
			// A move that reports the same coordinate as the last forwarded one is not sent to the
			// view. For example, two consecutive moves at (120, 45) deliver only the first.
			if (m_d2UserInteractiveDeviceEventCoord == m_d2LastUserInteractiveObjectMovePos)
			{
				handleActions();
				return;
			}
			m_d2LastUserInteractiveObjectMovePos = m_d2UserInteractiveDeviceEventCoord;
			OnInputActivity(mouseData);
			handleActions();
		}

		/// <summary>
		/// Raising the chart's own mouse-down event, marking the event handled and taking keyboard
		/// focus happen even when device interaction is disabled.
		/// </summary>
		protected override void OnMouseDown(MouseButtonEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			m_pointerPressState = ElvaRo.Common.InternalEnums.EnumLastMouseEvent.Down;
			RaiseMouseDown(eventArgs);
			eventArgs.Handled = true;
			Focus();
			Action handleActions = delegate()
			{
				foreach (UserInteractiveDeviceButton button in new UserInteractiveDeviceButton[]
				{
					UserInteractiveDeviceButton.Primary,
					UserInteractiveDeviceButton.Middle,
					UserInteractiveDeviceButton.Secondary,
					UserInteractiveDeviceButton.ExtendedButton1
				})
				{
					if (m_chartOptions.m_bCaptureMouse && eventArgs.IsProcessed(button))
					{
						break;
					}
				}
				base.OnMouseDown(eventArgs);
			};
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				handleActions();
				return;
			}
			m_meMouseLastDown = eventArgs;
			UserInteractiveDeviceEventArgs mouseData = Extensions.ConversionExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDown);
			// Passing true stores this position as the down coordinate; OnInputActivity then
			// stores it again as the current event coordinate.
			PrepareForChartInteraction(mouseData, true);
			// Capturing keeps move and up events arriving when a drag leaves the control. The flag
			// around CaptureMouse makes any leave raised during capture be deferred in
			// OnMouseLeave.
			if (!IsMouseCaptured)
			{
				m_bMouseCaptureChanging = true;
				CaptureMouse();
				m_bMouseCaptureChanging = false;
			}
			// Only a first press counts toward a click. The second press of a double-click has
			// ClickCount 2 and clears the flag, so OnMouseUp fires no click for it.
			m_bLcMouseDownHappened = (eventArgs.ClickCount == 1);
			OnInputActivity(mouseData);
			handleActions();
		}

		/// <summary>
		/// Every X and Y axis with a continuing scaling action is stopped and returned to Idle on
		/// any button release, even when interaction is disabled.
		/// </summary>
		protected override void OnMouseUp(MouseButtonEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			m_pointerPressState = ElvaRo.Common.InternalEnums.EnumLastMouseEvent.Up;
			if (m_viewXY.m_listXAxes != null)
			{
				IList<AxisX> listXAxes = m_viewXY.m_listXAxes;
				foreach (AxisX axisX in listXAxes)
				{
					if (axisX.m_scalingContinuation != AxisXYBase.ScalingContinuationEnum.None)
					{
						axisX.m_scalingContinuation = AxisXYBase.ScalingContinuationEnum.None;
						axisX.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
					}
				}
			}
			if (m_viewXY.m_listYAxes != null)
			{
				IList<AxisY> listYAxes = m_viewXY.m_listYAxes;
				foreach (AxisY axisY in listYAxes)
				{
					if (axisY.m_scalingContinuation != AxisXYBase.ScalingContinuationEnum.None)
					{
						axisY.m_scalingContinuation = AxisXYBase.ScalingContinuationEnum.None;
						axisY.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
					}
				}
			}
			m_meMouseLastUp = eventArgs;
			UserInteractiveDeviceEventArgs mouseEventArgs = Extensions.ConversionExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonUp);
			// Capture is released only when no button is still down, so letting go of one of two
			// pressed buttons keeps the capture.
			if (IsMouseCaptured && !mouseEventArgs.IsStateDown())
			{
				m_bMouseCaptureChanging = true;
				ReleaseMouseCapture();
				m_bMouseCaptureChanging = false;
			}
			Action handleActions = delegate()
			{
				foreach (UserInteractiveDeviceButton button in new UserInteractiveDeviceButton[]
				{
					UserInteractiveDeviceButton.Primary,
					UserInteractiveDeviceButton.Middle,
					UserInteractiveDeviceButton.Secondary,
					UserInteractiveDeviceButton.ExtendedButton1
				})
				{
					if (m_chartOptions.m_bCaptureMouse && eventArgs.IsProcessed(button))
					{
						break;
					}
				}
				base.OnMouseUp(eventArgs);
			};
			// With interaction disabled the method returns here, so no click, chart mouse-up event
			// or view dispatch happens.
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				handleActions();
				return;
			}
			PrepareForChartInteraction(mouseEventArgs, false);
			handleActions();
			// Order on release: click handling, then the amxex event if the click was not handled,
			// then the chart's mouse-up event, and only then the ButtonUp dispatch to the view.
			if (m_bLcMouseDownHappened)
			{
				FireMouseButtonClicked(this, eventArgs);
				if (!eventArgs.Handled)
				{
					RaiseEvent(amxex, new object[]
					{
						this,
						eventArgs
					});
				}
				m_bLcMouseDownHappened = false;
			}
			RaiseMouseUp(eventArgs);
			eventArgs.Handled = true;
			OnInputActivity(mouseEventArgs);
			// The context menu opens after the view has processed the release.
			if (mouseEventArgs.IsAnyButtonDown(UserInteractiveDeviceButton.Secondary))
			{
				InvokeContextMenu();
			}
			// Completes a leave that OnMouseLeave deferred during a capture change, and clears the
			// flag so it runs once.
			if (m_bFireMouseLeaveEvent)
			{
				OnLostMouse();
				m_bFireMouseLeaveEvent = false;
			}
		}

		/// <summary>
		/// Places an assigned context menu against the chart and opens it; without one, nothing
		/// happens.
		/// </summary>
		private void InvokeContextMenu()
		{
			if (base.ContextMenu != null)
			{
				base.ContextMenu.PlacementTarget = this;
				base.ContextMenu.IsOpen = true;
			}
		}

		// The evaluation notice's click opens the given page in the default browser.
		private static void SpawnAxisTooltip(string target)
		{
			// UseShellExecute makes the shell choose the handler for the target instead of
			// starting it as an executable.
			try
			{
				var startInfo = new ProcessStartInfo()
				{
					FileName = target,
					UseShellExecute = true
				};
				Process.Start(startInfo);
			}
			catch (System.ComponentModel.Win32Exception win32ex)
			{
				// Only this Win32 error code is shown to the user; any other Win32Exception is
				// swallowed, while every other exception type is shown.
				if (win32ex.ErrorCode == -2147467259)
					MessageBox.Show(win32ex.Message);
			}
			catch (Exception other_ex)
			{
				MessageBox.Show(other_ex.Message);
			}
		}

		private void FireMouseButtonClicked(object sender, MouseButtonEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			Action results = delegate()
			{
			};
			UserInteractiveDeviceEventArgs mouseEventArgs = null;
			// A null license counts as status 0. Only when the trial notice object exists and
			// status is 2 is the click tested against m_rectEvalNag.
			if (_trialTimeAllmostOverNag != null && ((m_license != null) ? m_license.Status : 0) == 2)
			{
				mouseEventArgs = Extensions.ConversionExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonClicked);
				if (m_rectEvalNag.Contains((float)mouseEventArgs.Position.X, (float)mouseEventArgs.Position.Y))
				{
					// The branch depends on whether five or fewer evaluation days remain.
					if (m_iLastRemainingUsageDaysForEvalLicense <= 5)
					{
						SpawnAxisTooltip("");
					}
					else
					{
						SpawnAxisTooltip("");
					}
				}
			}
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				results();
				return;
			}
			// Clears the double-click flag that OnMouseDoubleClick set, so it lasts until the next
			// click.
			if (m_bMouseDoubleClicked)
			{
				m_bMouseDoubleClicked = false;
				results();
			}
			// Reuses the args built for the notice hit test, so conversion happens once per click.
			if (mouseEventArgs == null)
			{
				mouseEventArgs = Extensions.ConversionExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonClicked);
			}
			OnInputActivity(mouseEventArgs);
			results();
		}

		/// <summary>
		/// Sets m_bMouseDoubleClicked, sends a ButtonDoubleClicked event to the view and then
		/// raises the base event; with interaction off, only the base event runs.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseButtonEventArgs eventArgs)
		{
			if (m_bDisposed)
			{
				return;
			}
			Action handleActions = delegate()
			{
				foreach (UserInteractiveDeviceButton button in new UserInteractiveDeviceButton[]
				{
					UserInteractiveDeviceButton.Primary,
					UserInteractiveDeviceButton.Middle,
					UserInteractiveDeviceButton.Secondary,
					UserInteractiveDeviceButton.ExtendedButton1
				})
				{
					if (m_chartOptions.m_bCaptureMouse && eventArgs.IsProcessed(button))
					{
						break;
					}
				}
				base.OnMouseDoubleClick(eventArgs);
			};
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
			{
				handleActions();
				return;
			}
			m_bMouseDoubleClicked = true;
			UserInteractiveDeviceEventArgs mouseEventArgs = Extensions.ConversionExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDoubleClicked);
			OnInputActivity(mouseEventArgs);
			handleActions();
		}

		/// <summary>
		/// In RightToLeft layout X is mirrored against the client width, so X' = m_iClientSizeW −
		/// X; with width 800 and X 100 the stored X is 700. Y is never changed.
		/// </summary>
		internal Double2 PrepareForChartInteraction(UserInteractiveDeviceEventArgs mouseArgs, bool bMouseDownType = false)
		{
			double num;
			if (base.FlowDirection == FlowDirection.RightToLeft)
			{
				num = m_iClientSizeW - mouseArgs.Position.X;
			}
			else
			{
				num = mouseArgs.Position.X;
			}
			// The down coordinate and the current coordinate are kept in separate fields; the
			// mirrored point is returned in both cases.
			if (bMouseDownType)
			{
				m_d2UserInteractiveDeviceDownEventCoord = new Double2(num, mouseArgs.Position.Y);
			}
			else
			{
				m_d2UserInteractiveDeviceEventCoord = new Double2(num, mouseArgs.Position.Y);
			}
			return new Double2(num, mouseArgs.Position.Y);
		}

		/// <summary>
		/// Stops the timer, unhooks the handler and nulls the caller's field through ref, so a
		/// repeated call finds null and does nothing.
		/// </summary>
		private void StopWatchdogTimer(ref DispatcherTimer timer, EventHandler handler)
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Tick -= handler;
				timer = null;
			}
		}

		/// <summary>
		/// The System.Timers overload also disposes the timer, which DispatcherTimer has no method
		/// for.
		/// </summary>
		private void StopWatchdogTimer(ref global::System.Timers.Timer timer, ElapsedEventHandler handler)
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Elapsed -= handler;
				timer.Dispose();
				timer = null;
			}
		}

		/// <summary>
		/// The device state is marked as not created before anything is freed. With reusable set,
		/// both engine references are copied first, so they can still be unhooked and disposed
		/// after the fields are cleared. Without it, references are only dropped, not disposed.
		/// </summary>
		private void UnloadChart(bool reusable = true)
		{
			m_deviceState = DeviceState.DeviceNotCreated;
			if (reusable)
			{
				IRenderingEngine rd = m_rd;
				IRenderingEngine orgEngine = m_OrgEngine;
				// When an original engine is kept, assets are freed against the current engine
				// first. m_rd is then pointed at the original engine so the second
				// FreeUnmanagedResources call below runs against it.
				if (m_OrgEngine != null)
				{
					ReleaseAssets(false);
					FreeUnmanagedResources(FreeDrawDataReason.EngineChanged);
					m_rd = m_OrgEngine;
				}
				FreeUnmanagedResources(FreeDrawDataReason.EngineChanged);
				ReleaseAssets(true);
				DrawData.DisposeAndNull(ref m_ddFillChartStencil);
				DrawData.DisposeAndNull(ref m_ddFillWholeArea);
				DrawData.DisposeAndNull(ref m_ddDrawTestPattern);
				DrawData.DisposeAndNull(ref m_ddBGRoundStencil);
				amxcp = null;
				m_rd = (m_OrgEngine = null);
				if (m_imageWPF != null)
				{
					m_imageWPF.Source = null;
				}
				if (m_reGDI != null)
				{
					m_reGDI.Dispose();
				}
				if (rd != null)
				{
					rd.EngineMessage -= this.EngineMessage;
					rd.Dispose();
				}
				if (orgEngine != null)
				{
					orgEngine.EngineMessage -= this.EngineMessage;
					orgEngine.Dispose();
				}
			}
			// These resets run in both modes, leaving every engine and draw-data field null and
			// the render engine index at -1.
			m_iRenderEngine = -1;
			amxcp = null;
			m_OrgEngine = null;
			m_reGDI = null;
			m_rd = null;
			m_ddFillChartStencil = null;
			m_ddFillWholeArea = null;
			m_ddDrawTestPattern = null;
			m_ddBGRoundStencil = null;
			m_maxAntiAliasLevel = null;
		}

		/// <summary>
		/// With fullCleanup, map labels, shadows, city shapes and map item titles are disposed and
		/// their lists cleared. In either case the four fields end up null, so without it the items
		/// are only dropped.
		/// </summary>
		internal void FreeContent(bool fullCleanup)
		{
			if (fullCleanup)
			{
				if (m_listMapItemNames != null)
				{
					foreach (BatchTextDrawItem mapLabel in m_listMapItemNames)
					{
						if (mapLabel != null)
						{
							mapLabel.Dispose();
							mapLabel.m_font = null;
							mapLabel.m_objectRelated = null;
							mapLabel.m_titleRelated = null;
						}
					}
					m_listMapItemNames.Clear();
				}
				if (m_listMapItemNameShadows != null)
				{
					IList<TextShadow> tsTextShadows = m_listMapItemNameShadows;
					foreach (TextShadow textShadow in tsTextShadows)
					{
						textShadow.Dispose();
					}
				}
				if (m_listMapItemNameShadows != null)
				{
					m_listMapItemNameShadows.Clear();
				}
				DrawData.Dispose(m_listCityShapeDrawData);
				if (m_listMapItemTitles != null)
				{
					IList<MapItemTitle> listMapItemTitle = m_listMapItemTitles;
					foreach (MapItemTitle mapItemTitle in listMapItemTitle)
					{
						mapItemTitle.Dispose();
						// SetCurrentValue clears the font without replacing a binding or style
						// setter on FontProperty.
						mapItemTitle.SetCurrentValue(TitleBase.FontProperty, null);
					}
				}
				if (m_listMapItemTitles != null)
				{
					m_listMapItemTitles.Clear();
				}
			}
			m_listMapItemNames = null;
			m_listMapItemNameShadows = null;
			m_listCityShapeDrawData = null;
			m_listMapItemTitles = null;
		}

		/// <summary>
		/// Disposes the chart when its dispatcher starts shutting down, so engines and draw data
		/// are freed with the application.
		/// </summary>
		private void OnDispatcherShutdownStarted(object sender, EventArgs e)
		{
			Dispose();
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// m_bDisposing is set first so the resize handlers return early during teardown. The full
		/// path also clears DataContext, unhooks the input and lifetime handlers, resets both
		/// transforms and counts the disposal.
		/// </summary>
		private void Dispose(bool full)
		{
			m_bDisposing = true;
			if (full)
			{
				base.DataContext = null;
				base.Loaded -= this.OnChartLoaded;
				base.KeyDown -= this.onKeyDown;
				base.KeyUp -= this.OnKeyUp;
				base.LayoutTransform = Transform.Identity;
				base.RenderTransform = Transform.Identity;
				base.Dispatcher.ShutdownStarted -= this.OnDispatcherShutdownStarted;
				base.Initialized -= this.OnLVCheckerTick;
				base.MouseWheel -= this.OnMouseWheel;
				base.MouseEnter -= this.OnMouseEnter;
				base.MouseLeave -= this.OnMouseLeave;
				base.PreviewKeyDown -= this.OnChartKeyUp;
				m_iDisposedChartsCount++;
			}
			m_cursorStoredByEffectTimer = null;
			m_resizeEventArgs = RectangleRD.Empty;
			DisposeContent(full);
			// The m_bDisposed guard means only the first dispose decrements the total. For
			// example, with 3 charts, disposing one of them twice leaves the count at 2.
			if (!m_bDisposed)
			{
				SetTotalChartCount(m_iTotalChartCount = m_iTotalChartCount - 1, full);
			}
			m_bDisposed = true;
		}

		/// <summary>
		/// Resizes in one of two modes. With m_bUpdateOnResize it refreshes DPI, frees assets,
		/// resizes and renders at once if a device is available. Otherwise drawing is suspended and
		/// OnChartResizeCompleted applies the last size once resizing pauses.
		/// </summary>
		private void OnUpdateOnResize(double wControl, double hControl)
		{
			if (m_bDisposing)
			{
				return;
			}
			if (m_renderOptions != null && m_renderOptions.m_bUpdateOnResize)
			{
				DpiHelper.UpdateDpiFromSystem();
				ReleaseAssets(false);
				OnResizeInternal(wControl, hControl, true);
				if (m_deviceState == DeviceState.DeviceAvailable || m_deviceState == DeviceState.DeviceAvailableOccluded)
				{
					RenderFrame();
					InvalidateVisual();
					return;
				}
			}
			else
			{
				lock (m_renderingStateLock)
				{
					// Only the first resize of a burst calls BeginUpdateChange;
					// OnChartResizeCompleted sets the flag again for the next burst.
					if (m_bEnableBeginUpdateCountOnResizeTimer)
					{
						m_bEnableBeginUpdateCountOnResizeTimer = false;
						BeginUpdateChange();
					}
					// An explicit DrawingDisabled state is kept; any other state becomes
					// DrawingDisabledByResize.
					if (m_renderingState != RenderingState.DrawingDisabled)
					{
						m_renderingState = RenderingState.DrawingDisabledByResize;
					}
				}
				m_resizeEventArgs = new RectangleRD(0f, 0f, (float)wControl, (float)hControl);
				if (m_timerResizeUpdate == null)
				{
					m_timerResizeUpdate = new DispatcherTimer();
					m_timerResizeUpdate.Tick += this.OnChartResizeCompleted;
				}
				// Stopping and restarting resets the countdown, so every new resize pushes
				// completion back by the full interval. Without render options the interval is
				// 1000 ms.
				m_timerResizeUpdate.Stop();
				if (m_renderOptions != null)
				{
					m_timerResizeUpdate.Interval = new TimeSpan(0, 0, 0, 0, m_renderOptions.m_iUpdateOnResizeTimeInterval);
				}
				else
				{
					m_timerResizeUpdate.Interval = new TimeSpan(0, 0, 0, 0, 1000);
				}
				m_timerResizeUpdate.Start();
			}
		}

		/// <summary>
		/// Acts as a one-shot: the timer is stopped first. Under the lock it decrements
		/// m_iBeginEndUpdateCount and re-enables drawing if it was disabled. It then resizes to the
		/// control's current ActualWidth and ActualHeight, not the stored rectangle, repaints fully
		/// and clears the stored rectangle.
		/// </summary>
		private void OnChartResizeCompleted(object sender, EventArgs e)
		{
			if (m_bDisposing)
			{
				return;
			}
			m_timerResizeUpdate.Stop();
			ReleaseAssets(false);
			m_bEnableBeginUpdateCountOnResizeTimer = true;
			lock (m_renderingStateLock)
			{
				m_iBeginEndUpdateCount--;
				if (m_renderingState == RenderingState.DrawingDisabledByResize || m_renderingState == RenderingState.DrawingDisabled)
				{
					m_renderingState = RenderingState.DrawingEnabled;
				}
			}
			if (m_renderingState == RenderingState.DrawingEnabled)
			{
				OnResizeInternal(base.ActualWidth, base.ActualHeight, true);
				FullRepaint();
			}
			m_resizeEventArgs = RectangleRD.Empty;
		}

		/// <summary>
		/// Uses the size stored by OnUpdateOnResize, which is Empty once a delayed resize has
		/// completed.
		/// </summary>
		internal void OnResizeInternal()
		{
			OnResizeInternal((double)m_resizeEventArgs.Width, (double)m_resizeEventArgs.Height, true);
		}

		/// <summary>
		/// Throws for a disposed chart. When UpdateControlSizeMetricsIfChanged returns true, the
		/// render image is recreated and true is returned. Otherwise the pixel size is stored, and
		/// the method returns true only in headless mode, after InvalidateChart.
		/// </summary>
		internal bool OnResizeInternal(double wControl, double hControl, bool bTranslateUnits = true)
		{
			if (m_bDisposed)
			{
				throw new ChartException(this, MessageType.DisposedObjectAction, "LightningChart.OnResizeInternal()", true);
			}
			amxku();
			if (UpdateControlSizeMetricsIfChanged(wControl, hControl, bTranslateUnits))
			{
				CreateRenderImage();
				return true;
			}
			if (bTranslateUnits)
			{
				wControl = DpiHelper.DipToPx(wControl, false);
				hControl = DpiHelper.DipToPx(hControl, true);
			}
			m_iResizeWidth = (int)wControl;
			m_iResizeHeight = (int)hControl;
			bool bRebuildFailed = false;
			if (!m_bRenderingPending || m_bCaptureImage || m_bHeadlessMode)
			{
				if (m_bHeadlessMode && !bRebuildFailed)
				{
					InvalidateChart();
					bRebuildFailed = true;
				}
			}
			return bRebuildFailed;
		}

		/// <summary>
		/// Returns true only when units are not being translated and both values equal the last
		/// ones set. Otherwise it records the new values, converts DIPs to pixels when asked and
		/// stores truncated integer sizes.
		/// </summary>
		private bool UpdateControlSizeMetricsIfChanged(double wControl, double hControl, bool bTranslateUnits)
		{
			if (!bTranslateUnits && m_dSetWidthAtResize == wControl && m_dSetHeightAtResize == hControl)
			{
				return true;
			}
			m_dSetWidthAtResize = wControl;
			m_dSetHeightAtResize = hControl;
			if (bTranslateUnits)
			{
				wControl = DpiHelper.DipToPx(wControl, false);
				hControl = DpiHelper.DipToPx(hControl, true);
			}
			m_iResizeWidth = (int)wControl;
			m_iResizeHeight = (int)hControl;
			// The |= keeps a pending flag raised earlier. For example, a client size of 800x600
			// and a new size of 801x600 sets it.
			m_bResizePending |= (m_iClientSizeW != m_iResizeWidth || m_iClientSizeH != m_iResizeHeight);
			return false;
		}

		/// <summary>
		/// Adopts the new size and recreates the render image, but stops before device work while
		/// disposing or still constructing. A zero width or height skips the device reset, leaves
		/// m_bResizePending false and returns according to the device state. The result is true
		/// only when no exception occurred and the device is available.
		/// </summary>
		internal bool ResetToB0(int wControl, int hControl)
		{
			m_bDrawingFirstTime = true;
			ReleaseAssets(false);
			m_iClientSizeW = wControl;
			m_iClientSizeH = hControl;
			CreateRenderImage();
			if (m_bDisposing || m_bConstructorRunning)
			{
				return false;
			}
			bool flag = false;
			if (wControl != 0 && hControl != 0)
			{
				amxyq();
				DrawData.DisposeAndNull(ref m_ddFillWholeArea);
				DrawData.DisposeAndNull(ref m_ddFillChartStencil);
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);
				if (m_rd != null)
				{
					FreeUnmanagedResources(FreeDrawDataReason.Resize);
					try
					{
						// A false result from ResetDevice unloads the engine without falling back;
						// thrown errors also switch over to the fallback path and count as a
						// failed rebuild.
						if (!m_rd.ResetDevice(wControl, hControl, m_bIsXP))
						{
							UnloadChart(true);
							m_bDeviceCreatePending = true;
						}
						else
						{
							if (m_rd != null)
							{
								m_rd.SetSizeChanged(true);
							}
							amxku();
						}
					}
					catch (SharpDX.SharpDXException ex)
					{
						// Only a SharpDXException with this result code is also reported as a
						// recoverable memory allocation error; all such exceptions unload and
						// recover.
						if (ex.ResultCode.Code == -2147024882)
						{
							HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, ex.Source, ex.Message, ex.StackTrace, false, ex);
						}
						UnloadChart(true);
						BeginDataRecovery();
						flag = true;
					}
					catch
					{
						UnloadChart(true);
						BeginDataRecovery();
						flag = true;
					}
				}
				// The GDI engine, when present, is reset to the same size regardless of the main
				// engine's result.
				if (m_reGDI != null)
				{
					m_reGDI.ResetDevice(wControl, hControl, m_bIsXP);
				}
				InvalidateTitleLayout();
				// XY views recompute automatic margins for the new size.
				if (m_viewXY != null)
				{
					m_bUpdateAutomaticMargins = true;
					m_viewXY.amwle();
				}
				NotifySizeChanged();
			}
			// A failed rebuild leaves the resize pending so it is tried again.
			m_bResizePending = flag;
			return !flag && m_deviceState == LightningChart.DeviceState.DeviceAvailable;
		}

		/// <summary>
		/// The active view is told the stored resize size (m_iResizeWidth and m_iResizeHeight), not
		/// the size ResetToB0 received.
		/// </summary>
		private void NotifySizeChanged()
		{
			m_bResizePending = true;
			if (m_activeView != null)
			{
				m_activeView.SizeChanged(m_iResizeWidth, m_iResizeHeight);
			}
		}

		/// <summary>
		/// Builds a white rectangle covering the full given size into the chart stencil draw data,
		/// only when an engine exists and its device is available or occluded.
		/// </summary>
		private void ResetToB0Fallback(int wControl, int hControl)
		{
			global::ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = new global::ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, (float)wControl, (float)hControl);
			if (m_rd != null)
			{
				if (m_deviceState == LightningChart.DeviceState.DeviceAvailable || m_deviceState == LightningChart.DeviceState.DeviceAvailableOccluded)
				{
					m_rd.MakeRectangle(rectangleRD, 0.0, ColorRD.White, ColorRD.White, ref m_ddFillChartStencil);
				}
			}
		}

		/// <summary>
		/// Frees device-bound draw data of the notice objects, every existing view, the scroll
		/// bars, chart fills, title and the enhanced anti-aliasing texture, so it is rebuilt on the
		/// next frame. Fills that cannot be redrawn are freed only when
		/// bIncludingNonRedrawableStuff is true.
		/// </summary>
		internal void ReleaseAssets(bool bIncludingNonRedrawableStuff = false)
		{
			if (_licensingNag != null)
			{
				((IDDContainer)_licensingNag).FreeDrawData();
			}
			if (_academicNag != null)
			{
				((IDDContainer)_academicNag).FreeDrawData();
			}
			if (_evaluationNag != null)
			{
				((IDDContainer)_evaluationNag).FreeDrawData();
			}
			if (_subscriptionExpiredNag != null)
			{
				((IDDContainer)_subscriptionExpiredNag).FreeDrawData();
			}
			if (_trialTimeAllmostOverNag != null)
			{
				((IDDContainer)_trialTimeAllmostOverNag).FreeDrawData();
			}
			if (m_view3D != null)
			{
				m_view3D.FreeDrawData();
			}
			if (m_viewXY != null)
			{
				m_viewXY.FreeDrawData();
				m_viewXY.anapj();
				m_viewXY.FreeAllLegendBoxIconData();
				m_viewXY.PendingFreeLegendBoxIconData();
				m_viewXY.FreeAxesDrawData();
				m_viewXY.anbcg();
				// The XY map is asked to recreate and the map data is marked dirty so it is
				// rebuilt after the release.
				if (m_viewXY.m_map != null)
				{
					m_viewXY.m_map.RequestRecreate(true);
				}
				m_bMapDataDirty = true;
				if (m_viewXY.m_listPersistentRenderingLayers != null)
				{
					IList<PersistentSeriesRenderingLayerBase> listPersistentRenderingLayers = m_viewXY.m_listPersistentRenderingLayers;
					foreach (PersistentSeriesRenderingLayerBase persistentSeriesRenderingLayerBase in listPersistentRenderingLayers)
					{
						// Persistent rendering layers are told the device is closing, because
						// their contents depend on it.
						persistentSeriesRenderingLayerBase.HandleDeviceClosing();
					}
				}
			}
			if (m_viewPolar != null)
			{
				((ViewRoundBase)m_viewPolar).FreeDrawData();
				m_viewPolar.FreeAllLegendBoxIconData();
				m_viewPolar.PendingFreeLegendBoxIconData();
			}
			if (m_viewSmith != null)
			{
				m_viewSmith.FreeDrawData();
				m_viewSmith.FreeAllLegendBoxIconData();
				m_viewSmith.PendingFreeLegendBoxIconData();
			}
			if (m_viewPie3D != null)
			{
				m_viewPie3D.FreeDrawData();
				m_viewPie3D.FreeAllLegendBoxIconData();
				m_viewPie3D.PendingFreeLegendBoxIconData();
			}
			InitInteract();
			FreeScrollBarDrawData();
			OnRenderingReleaseOldAccess();
			InvalidateTitleLayout();
			if (m_title != null)
			{
				m_title.FreeDrawData();
			}
			// Only a non-negative texture handle is disposed.
			if (0 <= m_renderTargetTextureEnhancedAA)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);
			}
			if (bIncludingNonRedrawableStuff)
			{
				DrawData.DisposeAndNull(ref m_ddFillWholeArea);
				DrawData.DisposeAndNull(ref m_ddFillChartStencil);
				DrawData.DisposeAndNull(ref m_ddDrawTestPattern);
			}
			DrawData.Dispose(m_listCityShapeDrawData);
			if (_evaluationNag != null && _evaluationNag._label != null && _evaluationNag._label.m_fill != null)
			{
				_evaluationNag._label.m_fill.FreeDrawData();
			}
			if (m_annotationMapPowered != null)
			{
				// The annotation is freed with reason EngineChanged when non-redrawable data is
				// included, and None otherwise.
				m_annotationMapPowered.FreeDrawData(bIncludingNonRedrawableStuff ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
			}
			// Text buffers are cleared only when the engine reports this DirectX value, and the
			// engine is then cast to RenderingEngine11.
			if (m_rd != null && m_rd.GetDirectX() == FeatureNumberViewPie3D)
			{
				(m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).ClearAllTextBuffers();
			}
		}

		/// <summary>
		/// Resizes to the current actual size and frees all assets, including non-redrawable ones.
		/// It then invalidates title layout and the chart, so the next frame rebuilds everything.
		/// </summary>
		public void FullRepaint()
		{
			double actualWidth = base.ActualWidth;
			double actualHeight = base.ActualHeight;
			UpdateRenderSize(actualWidth, actualHeight);
			if (m_viewXY != null)
			{
				m_viewXY.anapq();
			}
			ReleaseAssets(true);
			InvalidateTitleLayout();
			InvalidateChart();
		}

		// FreeScrollBarDrawData and OnRenderingReleaseOldAccess, which ReleaseAssets calls. The scroll bars release as
		// ViewBase.ResetScrollbarsDrawData does; the fills are the ones the chart holds.
		internal void FreeScrollBarDrawData()
		{
			// Either list may be null, in which case it is skipped.
			if (m_listHorizontalScrollBars != null)
			{
				foreach (HorizontalScrollBar s in m_listHorizontalScrollBars)
				{
					s.ReleaseRenderResources();
				}
			}
			if (m_listVerticalScrollBars != null)
			{
				foreach (VerticalScrollBar s in m_listVerticalScrollBars)
				{
					s.ReleaseRenderResources();
				}
			}
		}

		internal void OnRenderingReleaseOldAccess()
		{
			// Frees three chart-level fills; any that are null are skipped.
			Fill[] fills = { m_fillBackground, m_fillBlinkOnMap, m_fillBlinkOnPolarSector };
			foreach (Fill fill in fills)
			{
				if (fill != null)
				{
					fill.FreeDrawData();
				}
			}
		}
	}
}
