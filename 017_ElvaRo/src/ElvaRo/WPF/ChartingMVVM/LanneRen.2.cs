/*
 * Draws one chart frame, either through a GDI/SVG/EMF renderer or through the Direct3D render
 * device `m_rd`, and coordinates the locks, state flags and timers around it. `RenderFrame` is the
 * entry point: it takes `m_renderLock` without waiting, runs `RenderFrameCore`, and cleans up only
 * when the core returns true. The core goes through these steps in order: refresh host, DPI and
 * size; check licensing; pace the frame against `FrameInterval`; validate the device and target;
 * draw one or two passes; and map present failures to `m_deviceState`. It then drains queued
 * events, raises after-rendering events, and finishes any pending capture. Render state is shared
 * with other threads through `m_stateLock`, while the license messages are serialized through
 * `m_licenseLock`.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml.Serialization;
using System.IO;
using ElvaRo.SharpDXInitLib;
using ElvaRo.RenderingDefinitions;
using ElvaRo.BDXMLIOLib;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.CellDataTypes;
namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Requests a frame and renders it when no other render holds `m_renderLock`.
		/// `m_bFrameRequested` is set before the lock test, so a request that arrives during a
		/// running render stays recorded. A true result from the core means the lock,
		/// `m_bWaitingForFrame` and the Rendering state are still this method's to release. A false
		/// result means the core already released them on its capture or incomplete-frame path, so
		/// the ViewXY follow-up is skipped.
		/// </summary>
		internal void RenderFrame()
		{
			this.m_bFrameRequested = true;
			this.m_bTwoPassRendering = false;
			// A render is already in progress. If the device is not Ready, the lock is dropped so
			// recovery is not blocked. When no device exists at all (`DeviceState.None`), a reset
			// is started from here.
			if (this.m_renderLock.IsHeld)
			{
				if (this.m_deviceState != DeviceState.Ready)
				{
					this.m_renderLock.Exit();
					if (this.m_deviceState == DeviceState.None)
					{
						this.ResetRenderDevice();
					}
				}
				return;
			}
			try
			{
				bool lockTaken = false;
				// A non-blocking attempt: a second caller never waits. It returns at once and
				// relies on `m_bFrameRequested` being set.
				this.m_renderLock.TryEnter(ref lockTaken);
				if (!lockTaken)
				{
					return;
				}
			}
			catch
			{
				return;
			}
			bool frameDone;
			try
			{
				frameDone = this.RenderFrameCore();
			}
			catch
			{
				this.m_bWaitingForFrame = false;
				if (this.m_renderState == RenderState.Rendering)
				{
					this.m_renderState = RenderState.Idle;
				}
				if (this.m_renderLock.IsHeld)
				{
					this.m_renderLock.Exit();
				}
				throw;
			}
			if (!frameDone)
			{
				return;
			}
			this.m_bWaitingForFrame = false;
			if (this.m_renderState == RenderState.Rendering)
			{
				this.m_renderState = RenderState.Idle;
			}
			if (this.m_renderLock.IsHeld)
			{
				this.m_renderLock.Exit();
			}
			if (this.m_chartType == ActiveView.ViewXY)
			{
				this.UpdateViewXYAfterFrame();
			}
		}
		/// <summary>
		/// Returns true when the caller must still release `m_renderLock` and reset the render
		/// state. Every early exit that skips a frame returns true for this reason. It returns
		/// false only after it has released the lock itself, either after a pending capture or when
		/// `frameComplete` ended up false.
		/// </summary>
		private bool RenderFrameCore()
		{
			// A frame on a disposed or disposing chart is only reported, with the current stack
			// trace, and never drawn.
			if (this.m_bDisposed || this.m_bDisposing)
			{
				this.ReportMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, EncodedStrings.Get(32806), new StackTrace().ToString(), false, null);
				return true;
			}
			this.UpdatePendingState();
			// A nonzero `m_iRenderingDepth` means the call came back in from the BeforeRendering
			// handler further down. Returning here keeps a nested frame from starting.
			if (this.m_bSuspended || this.m_iRenderingDepth != 0)
			{
				return true;
			}
			// A frame timer armed by the pacing code below owns the next frame. Only
			// `m_bImmediateRender` may run ahead of it.
			if (this.m_bFrameTimerPending && !this.m_bImmediateRender)
			{
				return true;
			}
			if (this.m_renderState == RenderState.Rendering)
			{
				return true;
			}
			// `m_frameStopwatch` is restarted at each phase boundary. Its readings are stored in
			// turn into `m_lPrepareTicks`, `m_lRenderTicks`, `m_lPresentTicks`,
			// `m_lSecondPassTicks` and `m_lFrameTicks`.
			this.m_frameStopwatch.Restart();
			// A new host window, or a missing device, forces a DPI refresh. The DPI refresh in
			// turn sets `m_bSizeChanged`, so a host change goes through host, then DPI, then size
			// in that order.
			if (this.m_bHostChanged || this.m_deviceState == DeviceState.None)
			{
				this.UpdateHostWindow();
				this.m_bDpiChanged = true;
			}
			if (this.m_bDpiChanged)
			{
				this.m_bDpiChanged = false;
				DpiHelper.Refresh();
				this.ApplyDpiChange();
				this.m_bSizeChanged = true;
			}
			if (this.m_bUpdatePending)
			{
				this.ApplyPendingUpdate();
			}
			Boolean gdiRendering = false;
			if (this.m_renderOptions != null && this.m_renderOptions.m_renderOptionsViewXY != null)
			{
				gdiRendering = this.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;
			}
			// `licenseState` comes from `CheckLicense`. When the check fails, the tick of the
			// first failure is kept, so the grace period below is measured from it and not reset
			// by later failed checks.
			int licenseState;
			if (this.CheckLicense(out licenseState))
			{
				this.m_bLicenseCheckPending = false;
			}
			else if (!this.m_bLicenseCheckPending)
			{
				this.m_bLicenseCheckPending = true;
				this.m_iLicenseCheckTick = this.GetTickCount();
			}
			int status;
			if (this.m_license == null)
			{
				status = 0;
			}
			else
			{
				status = this.m_license.Status;
			}
			// A failed check is tolerated for 4000 ticks of `Environment.TickCount`. After that,
			// `licenseState` becomes `WM_PAINT` and a warning is reported. Within the window,
			// `status` 1 and `licenseState` 0 are assumed for this frame.
			if (this.m_bLicenseCheckPending)
			{
				if (4000 < this.TickDifference(this.GetTickCount(), this.m_iLicenseCheckTick))
				{
					object licenseLock = this.m_licenseLock;
					bool licenseLockTaken = false;
					try
					{
						Monitor.Enter(licenseLock, ref licenseLockTaken);
						licenseState = LanneRen.WM_PAINT;
						this.ReportMessage(MessageSeverity.Warning, MessageType.LicensingError, EncodedStrings.Get(33593), string.Format(EncodedStrings.Get(33376), this.m_iLicenseErrorCode), "", false, null);
					}
					finally
					{
						if (licenseLockTaken)
						{
							Monitor.Exit(licenseLock);
						}
					}
				}
				else
				{
					status = 1;
					licenseState = 0;
				}
			}
			// Runs only when `licenseState` is 0 and `m_iLicenseErrorCode` is nonzero, and no
			// license timer is running. The state is then raised to `WM_PAINT` and a recoverable
			// error is reported, under the same lock as the other license messages.
			if (!this.m_bLicenseTimerActive && licenseState == 0 && this.m_iLicenseErrorCode != 0)
			{
				object licenseLock = this.m_licenseLock;
				bool licenseLockTaken = false;
				try
				{
					Monitor.Enter(licenseLock, ref licenseLockTaken);
					licenseState = LanneRen.WM_PAINT;
					this.ReportMessage(MessageSeverity.RecoverableError, MessageType.LicensingError, EncodedStrings.Get(33593), string.Format(EncodedStrings.Get(33346), this.m_iLicenseErrorCode), "", false, null);
				}
				finally
				{
					if (licenseLockTaken)
					{
						Monitor.Exit(licenseLock);
					}
				}
			}
			// While the license timer runs, it warns once more than 4000 ticks have passed since
			// `m_iLicenseTimerStart`. Before that point, a state equal to `FeatureNumberTraderPro`
			// is lowered to 0.
			if (this.m_bLicenseTimerActive)
			{
				if (this.TickDifference(this.GetTickCount(), this.m_iLicenseTimerStart) > 4000)
				{
					object licenseLock = this.m_licenseLock;
					bool licenseLockTaken = false;
					try
					{
						Monitor.Enter(licenseLock, ref licenseLockTaken);
						licenseState = LanneRen.WM_PAINT;
						this.ReportMessage(MessageSeverity.Warning, MessageType.LicensingError, EncodedStrings.Get(33593), string.Format(EncodedStrings.Get(33376), this.m_iLicenseErrorCode), "", false, null);
					}
					finally
					{
						if (licenseLockTaken)
						{
							Monitor.Exit(licenseLock);
						}
					}
				}
				if (licenseState == LanneRen.FeatureNumberTraderPro && this.TickDifference(this.GetTickCount(), this.m_iLicenseTimerStart) < 4000)
				{
					licenseState = 0;
				}
			}
			this.m_frameStopwatch.Stop();
			this.m_lPrepareTicks = this.m_frameStopwatch.ElapsedTicks;
			this.m_frameStopwatch.Restart();
			// `m_bGDIRendering` in the ViewXY options overrides the configured mode with Gdi. The
			// GDI branch below runs when that flag is set or when `m_bTriggerGDIRender` requests a
			// one-off GDI render.
			RenderingMode renderingMode = this.m_renderingMode;
			if (gdiRendering)
			{
				renderingMode = RenderingMode.Gdi;
			}
			// The clear color defaults to black and follows `m_fillBackground` when one is set.
			// The GDI engine reads it below.
			this.m_iColorRenderDeviceClear = ColorRD.Black.ToInt();
			if (this.m_fillBackground != null)
			{
				this.m_iColorRenderDeviceClear = this.m_fillBackground.Color.ToInt();
			}
			this.m_bGdiFrameReady = false;
			if (gdiRendering || this.m_bTriggerGDIRender)
			{
				if (this.m_license.Status > 0 && licenseState <= 2 && this.m_activeView != null)
				{
					if (this.m_activeView.OwnerChart == null)
					{
						this.m_activeView.SetOwner(this);
					}
					if (this.m_bSizeChanged)
					{
						this.UpdateRenderSize(this.m_iRenderedWidth, this.m_iRenderedHeight);
					}
					this.SetGdiRenderingActive(true);
					if (this.m_chartType == ActiveView.ViewXY && this.m_viewXY != null)
					{
						// A ViewXY without at least one X axis and one Y axis cannot be laid out.
						// The GDI request is dropped, the chart goes Idle, and the render-done
						// callback still fires so waiters are released.
						if (this.m_viewXY.m_listXAxes == null || this.m_viewXY.m_listXAxes.Count < 1 || this.m_viewXY.m_listYAxes == null || this.m_viewXY.m_listYAxes.Count < 1)
						{
							this.m_bTriggerGDIRender = false;
							object stateLock = this.m_stateLock;
							bool stateLockTaken = false;
							try
							{
								Monitor.Enter(stateLock, ref stateLockTaken);
								this.m_renderState = RenderState.Idle;
							}
							finally
							{
								if (stateLockTaken)
								{
									Monitor.Exit(stateLock);
								}
							}
							this.m_iActiveEffects = 0;
							if (this.m_bNotifyRenderDone && this.m_renderDoneCallback != null)
							{
								this.m_renderDoneCallback();
							}
							return true;
						}
						// In SVG mode, the export is opened before drawing. The `finally` block
						// closes it even when drawing throws.
						if (renderingMode == RenderingMode.Svg)
						{
							this.BeginSvgExport();
							this.PrepareSvgExport();
						}
						// The XY GDI renderer is reused across frames. It is rebuilt only when the
						// rendering mode or the `m_gdiOutput` target differs from the one it was
						// built with.
						if (this.m_gdiRendererXY == null || this.m_gdiRendererXY.Mode != renderingMode || this.m_gdiRendererXY.Output != this.m_gdiOutput)
						{
							this.m_gdiRendererXY = new GdiRendererXY(this, renderingMode, this.m_gdiOutput);
						}
						try
						{
							this.RenderViewXYWithGdi(this.m_gdiRendererXY);
						}
						catch (Exception ex)
						{
							if (ex is ChartException)
							{
								// A `ChartException` of type `CancelSVGRendering` counts as a user
								// cancel. The export status is reported with 0, the partial output
								// is cleared, and the frame ends normally. Any other exception is
								// rethrown.
								if ((ex as ChartException).ExceptionInfo.ChartMessageInfo.MessageType == MessageType.CancelSVGRendering)
								{
									this.NotifyExportStatus(this, this, 0U, "");
									ChartTools.ClearOutput(this.m_gdiOutput);
									object stateLock = this.m_stateLock;
									bool stateLockTaken = false;
									try
									{
										Monitor.Enter(stateLock, ref stateLockTaken);
										this.m_renderState = RenderState.Idle;
									}
									finally
									{
										if (stateLockTaken)
										{
											Monitor.Exit(stateLock);
										}
									}
									this.m_iActiveEffects = 0;
									return true;
								}
								else
								{
									throw;
								}
							}
							else
							{
								throw;
							}
						}
						finally
						{
							if (renderingMode == RenderingMode.Svg)
							{
								this.EndSvgExport();
							}
							this.m_bTriggerGDIRender = false;
							if (this.m_bNotifyRenderDone && this.m_renderDoneCallback != null)
							{
								this.m_renderDoneCallback();
							}
							this.m_viewXY.m_bGdiRendered = true;
							base.InvalidateVisual();
						}
						// On the successful XY GDI path, the Direct3D frame below is never
						// reached, and `m_iActiveEffects` is 1 after the frame.
						this.m_iActiveEffects = 1;
						return true;
					}
					// For round views, the GDI engine is built and initialized once, then only
					// retargeted to the current output and mode. Unlike the XY path, this branch
					// does not return, so the Direct3D frame still follows.
					if (this.m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase)
					{
						if (renderingMode == RenderingMode.Svg)
						{
							this.BeginSvgExport();
							this.PrepareSvgExport();
						}
						if (this.m_reGDI == null)
						{
							this.m_reGDI = new GdiRenderEngine(this, renderingMode, this.m_gdiOutput);
							GdiResources gdiResources = this.CreateGdiResources();
							this.m_reGDI.Initialize(this, gdiResources);
							this.m_reGDI.IsStandalone = !(this.m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase);
						}
						else
						{
							this.m_reGDI.Output = this.m_gdiOutput;
							this.m_reGDI.Mode = renderingMode;
						}
						this.m_reGDI.ClearColor = this.m_iColorRenderDeviceClear;
						this.m_reGDI.Offset = new PointFloat(this.m_gdiOffset.X, this.m_gdiOffset.Y);
						if (this.m_bTriggerGDIRender)
						{
							this.m_reGDI.Render();
						}
						// An engine that reports itself invalid after setup is treated as a failed
						// device creation, and a `ChartException` is raised.
						if (!this.m_reGDI.IsValid)
						{
							throw new ChartException(this, MessageType.RenderDeviceCreateFailed, EncodedStrings.Get(34168), true);
						}
						this.m_bGdiFrameReady = true;
					}
					this.SetGdiRenderingActive(true);
				}
			}
			this.ProcessPendingInvalidations();
			int frameStartTick = this.GetTickCount();
			bool restrictedFrameRate = false;
			object frameLock = this.m_stateLock;
			bool frameLockTaken = false;
			try
			{
				Monitor.Enter(frameLock, ref frameLockTaken);
				// The device checks and the pacing below run under `m_stateLock`, so they cannot
				// interleave with other threads changing `m_renderState`.
				if (this.m_deviceState == DeviceState.AdapterUnavailable)
				{
					// An unusable adapter is polled with a 10 ms sleep per frame. The state
					// returns to Ready only when `CheckDeviceStatus` reports code 0. Otherwise the
					// frame is skipped.
					ChartTools.Sleep(10);
					if (this.m_rd != null)
					{
						if (this.m_rd.CheckDeviceStatus().Code != 0)
						{
							return true;
						}
						this.m_deviceState = DeviceState.Ready;
					}
				}
				if (this.m_deviceState == DeviceState.Removed)
				{
					// A removed device is not touched here. A repeating 500 ms recovery timer is
					// created once and restarted when it is stopped. It is stopped again below
					// once a valid device renders.
					if (this.m_deviceRecoveryTimer == null)
					{
						this.CreateTimer(ref this.m_deviceRecoveryTimer, new TimerCallbackHandler(this.OnDeviceRecoveryTimer), 500, true);
					}
					if (!ChartTools.IsTimerRunning(this.m_deviceRecoveryTimer))
					{
						this.m_deviceRecoveryTimer.Start();
					}
					this.m_iActiveEffects = 0;
					this.ReleaseFrameRequest();
					return true;
				}
				int frameInterval = 0;
				FrameSyncMode syncMode = this.m_frameSyncMode;
				if (this.m_renderOptions != null)
				{
					frameInterval = this.m_renderOptions.FrameInterval;
				}
				// With `status` 1 and `licenseState` 2, and without the deployment-key exemption,
				// the restricted sync mode and interval replace the configured ones, and
				// `restrictedFrameRate` is handed to `DrawFrame`.
				if (status == 1 && licenseState == 2 && !this.m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
				{
					syncMode = this.m_restrictedFrameSyncMode;
					frameInterval = this.m_iRestrictedFrameInterval;
					restrictedFrameRate = true;
				}
				// `m_iLastError` accumulates how far frame starts drift from their intended ticks,
				// clamped to ±500. Example: with interval 33, last start 1000, now 1010 and error
				// 0, the next intended tick is 1033 and the delay is 23.
				this.m_iLastError += ((this.m_iIndendedNextTick == 0) ? 0 : this.TickDifference(frameStartTick, this.m_iIndendedNextTick));
				this.m_iLastError = Math.Min(this.m_iLastError, 500);
				this.m_iLastError = Math.Max(this.m_iLastError, -500);
				this.m_iIndendedNextTick = this.m_iLastFrameStartTick + frameInterval;
				int delay = this.TickDifference(this.m_iIndendedNextTick, frameStartTick) - this.m_iLastError;
				this.m_iLastFrameTime = 0;
				// There is no wait when pacing is off, when the frame is already late, or when
				// `m_bImmediateRender` is set. A delay larger than one interval (for example,
				// after a tick jump) is not waited for either.
				bool noDelay = frameInterval <= 0 || delay <= 0;
				if (!noDelay && !this.m_bImmediateRender)
				{
					if (delay <= frameInterval)
					{
						// In Timer mode, this frame is abandoned and a one-shot timer fires after
						// `delay`. Until then, `m_bFrameTimerPending` makes the check near the top
						// skip other requests. Sleep mode blocks this thread instead, and any
						// other mode throws.
						if (syncMode == FrameSyncMode.Timer)
						{
							this.m_bFrameTimerPending = true;
							this.CreateTimer(ref this.m_frameTimer, new TimerCallbackHandler(this.OnFrameTimer), delay, false);
							this.m_frameTimer.Start();
							this.ReleaseFrameRequest();
							return true;
						}
						if (syncMode != FrameSyncMode.Sleep)
						{
							throw new NotImplementedException(EncodedStrings.Get(34224));
						}
						ChartTools.Sleep(delay);
					}
				}
				// Any state in which the device cannot draw ends the frame here, after the pacing
				// wait. `ReleaseFrameRequest` is called on this exit, as on the Timer and Removed
				// exits.
				if (this.m_renderState == RenderState.Suspended || this.m_renderState == RenderState.Rendering || this.m_renderState == RenderState.Stopped || this.m_deviceState == DeviceState.Disposed || this.m_deviceState == DeviceState.Lost || this.m_renderOptions == null || this.m_renderOptions.m_deviceType == RendererDeviceType.None || (this.m_rd != null && this.m_rd.IsDisposing) || this.m_iRenderingDepth > 0)
				{
					this.m_iActiveEffects = 0;
					this.ReleaseFrameRequest();
					return true;
				}
				this.BeginFrame();
				this.m_renderState = RenderState.Rendering;
			}
			finally
			{
				if (frameLockTaken)
				{
					Monitor.Exit(frameLock);
				}
			}
			// `sceneEnded` stays true until `BeginScene` succeeds. This lets the catch block close
			// only a scene that was really opened.
			bool sceneEnded = true;
			bool frameComplete = true;
			try
			{
				// A missing or invalid device is reset, and this frame is dropped with Idle state
				// and the done callback. Drawing resumes on a later frame.
				if (this.m_rd == null || !this.m_rd.IsDeviceValid())
				{
					this.ResetRenderDevice();
					object stateLock = this.m_stateLock;
					bool stateLockTaken = false;
					try
					{
						Monitor.Enter(stateLock, ref stateLockTaken);
						this.m_renderState = RenderState.Idle;
						this.m_iActiveEffects = 0;
					}
					finally
					{
						if (stateLockTaken)
						{
							Monitor.Exit(stateLock);
						}
					}
					if (this.m_bNotifyRenderDone && this.m_renderDoneCallback != null)
					{
						this.m_renderDoneCallback();
					}
					return true;
				}
				// Reaching this point means the device is valid, so a recovery timer left from a
				// Removed state is stopped.
				if (ChartTools.IsTimerRunning(this.m_deviceRecoveryTimer))
				{
					this.m_deviceRecoveryTimer.Stop();
				}
				if (this.m_renderTarget == null || !this.m_rd.IsTargetReady())
				{
					object stateLock = this.m_stateLock;
					bool stateLockTaken = false;
					try
					{
						Monitor.Enter(stateLock, ref stateLockTaken);
						this.m_renderState = RenderState.Idle;
					}
					finally
					{
						if (stateLockTaken)
						{
							Monitor.Exit(stateLock);
						}
					}
					this.m_iActiveEffects = 0;
					return true;
				}
				if (this.m_bSizeChanged && !this.UpdateRenderSize(this.m_iRenderedWidth, this.m_iRenderedHeight))
				{
					object stateLock = this.m_stateLock;
					bool stateLockTaken = false;
					try
					{
						Monitor.Enter(stateLock, ref stateLockTaken);
						this.m_renderState = RenderState.Idle;
					}
					finally
					{
						if (stateLockTaken)
						{
							Monitor.Exit(stateLock);
						}
					}
					return true;
				}
				// When the target size is 1 pixel or less, a new size is taken from the control's
				// `ActualWidth`/`ActualHeight`. If it is still that small (for example, while the
				// control is collapsed), the frame is skipped.
				if (this.m_iTargetWidth <= 1 || this.m_iTargetHeight <= 1)
				{
					this.UpdateTargetSize((Int32)this.ActualWidth, (Int32)this.ActualHeight);
				}
				if (this.m_iTargetWidth <= 1 || this.m_iTargetHeight <= 1)
				{
					this.m_iActiveEffects = 0;
					object stateLock = this.m_stateLock;
					bool stateLockTaken = false;
					try
					{
						Monitor.Enter(stateLock, ref stateLockTaken);
						this.m_renderState = RenderState.Idle;
					}
					finally
					{
						if (stateLockTaken)
						{
							Monitor.Exit(stateLock);
						}
					}
					return true;
				}
				this.m_iRenderedWidth = this.m_iTargetWidth;
				this.m_iRenderedHeight = this.m_iTargetHeight;
				// Map tiles are prepared only for a ViewXY whose map type is None and whose
				// `_featureNumbers[9]` is positive. During an immediate render, a still-loading
				// map aborts the frame, and a map not ready for the size marks the frame
				// incomplete.
				if (this.m_chartType == ActiveView.ViewXY && this.m_viewXY != null && this.m_viewXY.m_map != null && _featureNumbers != null && _featureNumbers[9] > 0 && this.m_viewXY.m_map.m_mapType == ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ChartMapType.None)
				{
					this.PrepareMapData();
					this.UpdateMapTiles();
					this.m_viewXY.m_map.m_bRefreshNeeded |= this.HasMapSourceChanged();
					bool mapReady = this.m_viewXY.m_map.PrepareForSize(this.m_iTargetWidth, this.m_iTargetHeight);
					if (this.m_viewXY.m_map.m_bIsLoading && this.m_bImmediateRender)
					{
						return true;
					}
					if (!mapReady && this.m_bImmediateRender)
					{
						frameComplete = false;
					}
				}
				// The pacing base is updated only once a frame is really going to be drawn, so
				// skipped frames do not move the schedule.
				this.m_iLastFrameStartTick = frameStartTick;
				if (this.m_backgroundRect == null)
				{
					this.m_rd.CreateRectangle(new RectangleRD(0f, 0f, (float)this.m_iTargetWidth, (float)this.m_iTargetHeight), 0d, ColorRD.White, ColorRD.White, ref this.m_backgroundRect);
				}
				this.ResizeRenderTarget(this.m_iTargetWidth, this.m_iTargetHeight);
				if (this.m_beforeRenderingHandler != null)
				{
					BeforeRenderingEventArgs beforeRenderingArgs = new BeforeRenderingEventArgs();
					beforeRenderingArgs.Chart = this;
					// The depth counter makes any `RenderFrame` call from inside the handler
					// return at the depth check near the top. Exceptions from the handler are
					// swallowed, so user code cannot break the frame.
					this.m_iRenderingDepth++;
					try
					{
						beforeRenderingArgs.Height = (int)this.ActualHeight;
						beforeRenderingArgs.Width = (int)this.ActualWidth;
						this.m_beforeRenderingHandler(this, beforeRenderingArgs);
					}
					catch
					{
					}
					this.m_iRenderingDepth--;
				}
				if (!this.m_rd.IsSceneReady())
				{
					RenderDiagnostics.Report(RenderDiagnostics.Event.SceneNotReady);
				}
				_ = this.RenderDeviceSettings;
				// The target is checked again after the handler, since the handler ran user code.
				// If it is no longer ready, the frame is dropped before `BeginScene`.
				if (this.m_rd.IsTargetReady())
				{
					this.m_rd.SetViewport(this.m_iTargetWidth, this.m_iTargetHeight);
				}
				else
				{
					object stateLock = this.m_stateLock;
					bool stateLockTaken = false;
					try
					{
						Monitor.Enter(stateLock, ref stateLockTaken);
						this.m_renderState = RenderState.Idle;
					}
					finally
					{
						if (stateLockTaken)
						{
							Monitor.Exit(stateLock);
						}
					}
					return true;
				}
				this.m_rd.SetUseShaderForLinePattern(this.m_renderOptions.m_bUseShaderForLinePattern);
				this.m_bFrameStatisticsValid = false;
				this.m_rd.ResetRenderStates();
				this.m_rd.SetRenderState(RenderStateKey.AlphaBlend, false);
				this.m_bInRenderPass = true;
				// From here, an exception leaves the scene open, and the catch block closes it
				// with `EndScene(true, true)`.
				this.m_rd.BeginScene(true);
				sceneEnded = false;
				if (this.m_fillBackground != null)
				{
					this.m_rd.Clear(this.m_fillBackground.Color, 1f, 0);
				}
				else
				{
					this.m_rd.Clear(ColorRD.White, 1f, 0);
				}
				this.m_iActiveEffects = 0;
				// `text` gathers a message that `DrawFrame` receives for views whose feature byte
				// is zero. Feature bytes are read only when the license checks succeed. With
				// `licensed` false, `DrawFrame` gets no prepared view.
				string text = null;
				bool licensed = false;
				if (status > 0 && _featureNumbers != null && this.m_license != null && (licenseState == 0 || licenseState == 2 || licenseState == 3))
				{
					if (licenseState == 0 || restrictedFrameRate || this.m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
					{
						licensed = true;
						byte[] features = _featureNumbers;
						bool has3DObjects = this.m_view3D.GetAll3DSeries().Count > 0 || this.m_view3D.GetAllMeshModels().Count > 0;
						bool hasVolumes = this.m_view3D.m_listVolumeModels.Count > 0;
						if (this.m_chartType == ActiveView.View3D)
						{
							if (features[10] > 0 || features[17] > 0)
							{
								this.m_currentView = this.m_view3D;
								this.Prepare3DView();
								// Inside this branch at least one of the two feature bytes is
								// positive. A message is still set when the content present needs
								// the missing one: 3D objects without `features[10]`, or volumes
								// without `features[17]`.
								this.m_rd.SetRenderState<RenderEffect>(RenderStateKey.ShadeMode, RenderEffects.FromShadeMode(ShadeMode.Gouraud));
								if (features[10] < 1)
								{
									if (has3DObjects)
									{
										text = EncodedStrings.Get(34277);
									}
								}
								else if (features[17] < 1 && hasVolumes)
								{
									text = EncodedStrings.Get(33846);
								}
							}
							else if (has3DObjects && hasVolumes)
							{
								text = EncodedStrings.Get(33893);
							}
							else if (has3DObjects || hasVolumes)
							{
								if (has3DObjects)
								{
									text = EncodedStrings.Get(33955);
								}
								else if (hasVolumes)
								{
									text = EncodedStrings.Get(33846);
								}
							}
						}
						else if (this.m_chartType == ActiveView.ViewXY)
						{
							// `+=` onto a null `text` just yields the message, because C#
							// concatenation treats null as empty.
							bool hasSeries = this.m_viewXY.GetAll2DSeries().Count > 0;
							bool hasMap = this.m_viewXY.m_map.m_mapType != ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ChartMapType.None || this.m_viewXY.m_map.m_listTileLayers.Count > 0;
							// A map flagged with a faulty chart size is re-fitted before the view
							// is prepared.
							if (this.m_viewXY.m_map.m_bChartHasFaultySize)
							{
								this.m_viewXY.ZoomToFit();
							}
							if (features[8] > 0 || features[9] > 0)
							{
								this.PrepareViewXY();
								this.m_viewXY.m_renderPhase = RenderPhase.Normal;
								if (features[8] < 1)
								{
									if (hasSeries)
									{
										text += EncodedStrings.Get(33945);
									}
								}
								else if (features[9] < 1 && hasMap)
								{
									text += EncodedStrings.Get(34039);
								}
							}
							else if (hasSeries && hasMap)
							{
								text = EncodedStrings.Get(34603);
							}
							else if (hasSeries || hasMap)
							{
								if (hasSeries)
								{
									text = EncodedStrings.Get(33945);
								}
								else if (hasMap)
								{
									text = EncodedStrings.Get(34039);
								}
							}
						}
						else if (this.m_chartType == ActiveView.ViewPolar)
						{
							if (features[13] > 0)
							{
								this.PreparePolarView();
							}
							else
							{
								text = EncodedStrings.Get(34581);
							}
						}
						else if (this.m_chartType == ActiveView.ViewSmith)
						{
							if (features[FeatureNumberViewSmith] > 0)
							{
								this.PrepareSmithView();
							}
							else
							{
								text = EncodedStrings.Get(34638);
							}
						}
						else if (this.m_chartType == ActiveView.ViewPie3D)
						{
							if (features[FeatureNumberViewPie3D] > 0)
							{
								this.m_currentView = this.m_viewPie3D;
								this.PreparePie3DView();
							}
							else
							{
								text = EncodedStrings.Get(34727);
							}
						}
						this.m_rd.SetAntialiasing(false);
					}
				}
				bool zoomRectEnabled = this.m_rd.ZoomRectEnabled;
				// A two-pass 3D frame skips drawing in the first scene. That scene is then ended
				// without presenting, and the second pass below composes the frame.
				if (!this.m_bTwoPassRendering || this.m_chartType != ActiveView.View3D)
				{
					this.m_rd.BeginDrawing();
					this.DrawFrame(licensed, status, licenseState, text, restrictedFrameRate);
				}
				// The effect controller timer runs only while the drawn frame left active effects.
				// This keeps animation ticking without idle wakeups.
				if (this.m_iActiveEffects == 0)
				{
					this.m_effectControllerTimer.Stop();
				}
				else
				{
					this.m_effectControllerTimer.Start();
				}
				sceneEnded = true;
				this.m_frameStopwatch.Stop();
				this.m_lRenderTicks = this.m_frameStopwatch.ElapsedTicks;
				this.m_frameStopwatch.Restart();
				PresentFailureMode _PresentFailureMode = this.m_rd.EndScene(this.m_bTwoPassRendering || this.m_bTweakPresentsDisabled, false);
				this.m_frameStopwatch.Stop();
				this.m_lPresentTicks = this.m_frameStopwatch.ElapsedTicks;
				this.m_frameStopwatch.Restart();
				this.m_lSecondPassTicks = 0L;
				// The second pass runs only if the first `EndScene` reported no failure. It copies
				// the back buffer into the area inside the four margins with antialiasing when
				// `m_uiAntiAliasLevel` is above 1, then draws the 3D overlay and the frame
				// elements on top.
				if (this.m_bTwoPassRendering && this.m_chartType == ActiveView.View3D && _PresentFailureMode == PresentFailureMode.PFM_NONE)
				{
					this.m_rd.BeginScene(true);
					this.m_rd.SetAntialiasing(1U < this.m_renderOptions.m_uiAntiAliasLevel);
					this.m_rd.DrawBackBuffer(new RectangleRD((float)this.m_iMarginLeft, (float)this.m_iMarginTop, (float)(this.m_iTargetWidth - this.m_iMarginLeft - this.m_iMarginRight), (float)(this.m_iTargetHeight - this.m_iMarginTop - this.m_iMarginBottom)));
					this.m_rd.SetAntialiasing(false);
					this.Render3DOverlay();
					this.DrawFrame(licensed, status, licenseState, text, restrictedFrameRate);
					_PresentFailureMode = this.m_rd.EndScene(this.m_bTweakPresentsDisabled, false);
					this.m_frameStopwatch.Stop();
					this.m_lSecondPassTicks = this.m_frameStopwatch.ElapsedTicks;
					this.m_frameStopwatch.Start();
					this.m_bTwoPassRendering = false;
				}
				this.m_rd.ZoomRectEnabled = zoomRectEnabled;
				// Each present failure is mapped to a device state. Resize, minimize and maximize
				// failures lead to a reset. `ADAPTER_NOT_USABLE` only sets the state that the next
				// frame polls. An unknown nonzero failure mode throws into the catch below.
				if (_PresentFailureMode == PresentFailureMode.PFM_RESIZE)
				{
					this.m_deviceState = DeviceState.Lost;
					this.ResetRenderDevice();
				}
				else if (_PresentFailureMode == PresentFailureMode.PFM_MINIMIZED)
				{
					this.ResetRenderDevice();
				}
				else if (_PresentFailureMode == PresentFailureMode.PFM_MAXIMIZED)
				{
					this.ResetRenderDevice();
				}
				else if (_PresentFailureMode == PresentFailureMode.PFM_RESIZED)
				{
					this.m_deviceState = DeviceState.Resized;
					this.ResetRenderDevice();
				}
				else if (_PresentFailureMode == PresentFailureMode.PFM_ADAPTER_NOT_USABLE)
				{
					this.m_deviceState = DeviceState.AdapterUnavailable;
				}
				else if (_PresentFailureMode == PresentFailureMode.PFM_D3D_DEVICE_STATUS_REMOVED)
				{
					this.m_deviceState = DeviceState.Removed;
					// After `RecreateDevice`, the state is set to Removed once more. The next
					// frame then takes the recovery-timer path whatever state the recreate left.
					this.RecreateDevice(this.ActualWidth, this.ActualHeight, true);
					this.m_deviceState = DeviceState.Removed;
					this.ResetRenderDevice();
				}
				else if (_PresentFailureMode == PresentFailureMode.PFM_DEVICE_LOST_BEGIN)
				{
					if (this.m_rd == null)
					{
						this.m_deviceState = DeviceState.Resized;
					}
					else
					{
						this.m_deviceState = DeviceState.Lost;
					}
					this.ResetRenderDevice();
				}
				else if (_PresentFailureMode != PresentFailureMode.PFM_NONE)
				{
					throw new Exception(EncodedStrings.Get(34704));
				}
			}
			catch (Exception ex2)
			{
				// This closes a scene left open by the exception, using `EndScene(true, true)`.
				if (this.m_rd != null && !sceneEnded)
				{
					this.m_rd.EndScene(true, true);
				}
				// A null reference with an invalid device is treated as device loss and reset
				// silently. With a valid device, it is reported.
				if (ex2 is NullReferenceException)
				{
					if (this.m_rd != null && !this.m_rd.IsDeviceValid())
					{
						this.ResetRenderDevice();
					}
					else
					{
						this.ReportMessage(MessageSeverity.RecoverableError, MessageType.NullReference, ex2.Source, ex2.Message, ex2.StackTrace, false, ex2);
					}
				}
				else if (ex2 is SharpDX.SharpDXException)
				{
					SharpDX.SharpDXException ex3 = ex2 as SharpDX.SharpDXException;
					SharpDX.CompilationException ex4 = ex2 as SharpDX.CompilationException;
					if (ex4 != null)
					{
						this.ReportMessage(MessageSeverity.RecoverableError, MessageType.ShaderLoadingFailed, ex4.Source, ex4.Message, ex2.StackTrace, false, ex2);
					}
					else if (ex3 != null && ex3.ResultCode == SharpDX.Result.OutOfMemory)
					{
						this.ReportMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, ex3.Source, ex3.Message, ex2.StackTrace, false, ex3);
					}
					else
					{
						this.ReportMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex2.Source, EncodedStrings.Get(34758) + ex2.Message, ex2.StackTrace, false, ex2);
					}
					this.ResetRenderDevice();
				}
				else if (ex2 is RenderEngineException)
				{
					this.ReportMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex2.Source, EncodedStrings.Get(34758) + ex2.Message, ex2.StackTrace, false, ex2);
					this.ResetRenderDevice();
				}
				else
				{
					this.ReportMessage(MessageSeverity.RecoverableError, MessageType.Unknown, ex2.Source, ex2.Message, ex2.StackTrace, false, ex2);
				}
			}
			if (this.m_rd != null)
			{
				try
				{
					// Device memory statistics are refreshed after every frame attempt. The total
					// frame time is read here.
					this.m_deviceMemoryTotal = this.m_rd.GetMemoryUsage(out this.m_deviceMemoryTextures, out this.m_deviceMemoryBuffers, out this.m_deviceMemoryOther);
					this.m_frameStopwatch.Stop();
					this.m_lFrameTicks = this.m_frameStopwatch.ElapsedTicks;
				}
				catch (Exception ex5)
				{
					// If the previous message was `D3DImageInitFailed`, a failure here only clears
					// that marker. Otherwise, a SharpDX error, or any error while the device is
					// not Removed, resets the device.
					bool imageInitFailed = this.m_lastMessageType == MessageType.D3DImageInitFailed;
					this.ReportMessage(MessageSeverity.RecoverableError, MessageType.Unknown, ex5.Source, ex5.Message, ex5.StackTrace, false, ex5);
					if (imageInitFailed)
					{
						this.m_lastMessageType = MessageType.Unknown;
					}
					else if (ex5 is SharpDX.SharpDXException)
					{
						this.ResetRenderDevice();
					}
					else if (this.m_deviceState != DeviceState.Removed)
					{
						this.ResetRenderDevice();
					}
				}
			}
			if (this.m_pendingEvents != null)
			{
				bool hasEvents = this.m_pendingEvents.Count != 0;
				if (hasEvents)
				{
					// Queued events run synchronously when on the dispatcher thread, and are
					// otherwise posted to it. Each dequeue is locked, because other threads
					// enqueue into `m_pendingEvents`.
					bool onDispatcherThread = base.Dispatcher.CheckAccess();
					while (this.m_pendingEvents.Count != 0)
					{
						PendingEvent pendingEvent;
						lock (this.m_pendingEvents)
						{
							pendingEvent = this.m_pendingEvents.Dequeue();
						}
						if (pendingEvent.Handler != null)
						{
							if (onDispatcherThread)
							{
								pendingEvent.Handler.DynamicInvoke(pendingEvent.Arguments);
							}
							else
							{
								base.Dispatcher.BeginInvoke(pendingEvent.Handler, pendingEvent.Arguments);
							}
							// A cursor position event also moves the cursor to `NewValue` when its
							// `m_dXValue` differs.
							if (pendingEvent.Arguments[0] is Views.ViewXY.LineSeriesCursor)
							{
								Views.ViewXY.PositionChangedEventArgs positionChangedEventArgs = pendingEvent.Arguments[1] as Views.ViewXY.PositionChangedEventArgs;
								if (positionChangedEventArgs.Cursor.m_dXValue != positionChangedEventArgs.NewValue)
								{
									positionChangedEventArgs.Cursor.SetValueInternal(positionChangedEventArgs.NewValue);
								}
							}
						}
						else
						{
							this.ReportMessage(MessageSeverity.Warning, MessageType.EventSystemError, this, EncodedStrings.Get(34329), "", false, null);
						}
					}
					// Off the UI thread, a sync action is posted after the events and this thread
					// waits up to 10 s for it. This keeps the render from continuing before the
					// dispatcher has run the action.
					if (!onDispatcherThread)
					{
						LanneRen.DispatcherSync dispatcherSync = new LanneRen.DispatcherSync();
						dispatcherSync.Signal = new ManualResetEvent(false);
						base.Dispatcher.BeginInvoke(new Action(dispatcherSync.Set), new object[0]);
						// On timeout, the signal is disposed on the dispatcher, and the state and
						// lock are released here before throwing, because the exception leaves
						// this method early.
						if (!dispatcherSync.Signal.WaitOne(10000))
						{
							base.Dispatcher.BeginInvoke(new Action(dispatcherSync.Signal.Dispose), new object[0]);
							this.m_bWaitingForFrame = false;
							lock (this.m_stateLock)
							{
								if (this.m_renderState == RenderState.Rendering)
									this.m_renderState = RenderState.Idle;
							}
							if (this.m_renderLock.IsHeld)
								this.m_renderLock.Exit();
							throw new Exception(EncodedStrings.Get(34512));
						}
						dispatcherSync.Signal.Dispose();
					}
				}
			}
			// A deferred error message is raised from a one-shot 1000 ms timer rather than inside
			// the frame.
			if (this.m_bTimeredErrorPending)
			{
				this.m_bTimeredErrorPending = false;
				this.CreateTimer(ref this.m_errorTimer, new TimerCallbackHandler(this.OnErrorTimer), 1000, false);
				this.m_errorTimer.Start();
			}
			object endLock = this.m_stateLock;
			bool endLockTaken = false;
			try
			{
				Monitor.Enter(endLock, ref endLockTaken);
				if (this.m_renderState == RenderState.Rendering)
				{
					this.m_renderState = RenderState.Idle;
				}
			}
			finally
			{
				if (endLockTaken)
				{
					Monitor.Exit(endLock);
				}
			}
			if (this.m_streamOutput != null)
			{
				this.WriteStreamFrame();
			}
			// The render lock is released before the after-rendering events are raised, so
			// handlers that request a new frame are not turned away by a held lock.
			if (this.m_renderLock.IsHeld)
			{
				this.m_renderLock.Exit();
			}
			this.RaiseEventOnDispatcher(this.m_afterRenderingHandlers, new object[]
			{
				this,
				new AfterRenderingEventArgs
				{
					Chart = this
				}
			});
			this.m_bTriggerGDIRender = false;
			if (this.m_bNotifyRenderDone && this.m_renderDoneCallback != null)
			{
				this.m_renderDoneCallback();
			}
			// A pending capture is finished after the frame it requested. A raster file is saved,
			// or for vector formats an EMF file is exported when the mode is Emf. The original
			// size, margins, antialiasing and mode are then restored, and the result is reported.
			if (this.m_pendingCapture != null)
			{
				if (this.m_renderLock.IsHeld)
				{
					this.m_renderLock.Exit();
				}
				this.m_bWaitingForFrame = false;
				if (this.m_renderState == RenderState.Rendering)
				{
					this.m_renderState = RenderState.Idle;
				}
				bool fileWritten = true;
				if (this.m_pendingCapture.SaveToFile)
				{
					if (!this.m_pendingCapture.IsVectorFormat)
					{
						this.m_lastCaptureResult = this.SaveToFile(this.m_pendingCapture.FileName, this.m_pendingCapture.Format);
					}
					else if (this.m_renderingMode == RenderingMode.Emf)
					{
						this.ExportVectorImage(this.m_pendingCapture.FileName);
					}
					// `fileWritten` is checked by file existence only when saving was asked for.
					// Without saving it stays true, so success then depends on `frameComplete`
					// alone.
					fileWritten = File.Exists(this.m_pendingCapture.FileName);
				}
				if (this.m_viewXY != null && this.m_viewXY.m_map != null)
				{
					this.m_viewXY.m_map.m_drawOptimization = this.m_pendingCapture.DrawOptimization;
				}
				string fileName = this.m_pendingCapture.FileName;
				this.RestoreAfterCapture(this.m_pendingCapture.OriginalWidth, this.m_pendingCapture.OriginalHeight, this.m_pendingCapture.OriginalMargins, this.m_pendingCapture.OriginalAntialiasing, this.m_pendingCapture.OriginalRenderingMode);
				if (this.m_captureCompletedHandler != null)
				{
					this.m_captureCompletedHandler(this, new CaptureEventArgs(frameComplete && fileWritten, fileName, frameComplete ? null : EncodedStrings.Get(35174)));
				}
				return false;
			}
			// An incomplete frame tells capture listeners it failed, turns GDI rendering off and
			// invalidates the visual. It returns false, leaving `m_bFrameRequested` and
			// `m_bSizeChanged` set so the work is retried.
			if (!frameComplete)
			{
				if (this.m_captureCompletedHandler != null)
				{
					this.m_captureCompletedHandler(this, new CaptureEventArgs(false, null, EncodedStrings.Get(35424)));
				}
				this.SetGdiRenderingActive(false);
				base.InvalidateVisual();
				return false;
			}
			this.ProcessPendingInvalidations();
			// A message held back during the frame is raised here, after rendering, unless it was
			// suppressed.
			if (!this.m_bMessageSuppressed && this.m_chartMessageHandler != null)
			{
				this.RaiseChartMessage(this.m_pendingSeverity, this.m_pendingType, this.m_pendingType.ToString(), this.m_pendingText, this.m_pendingDetails, this, this.m_pendingSource, this.m_pendingException, null);
			}
			this.m_bInRenderPass = false;
			this.HighqualityFontConflictCheck();
			this.m_iLastFrameTime = this.TickDifference(this.GetTickCount(), frameStartTick);
			this.m_ulFrameCount++;
			// The request and size flags are cleared only on this fully completed path. Any
			// earlier exit keeps them, so a later frame redoes the resize.
			this.m_bFrameRequested = false;
			this.m_bSizeChanged = false;
			return true;
		}
		private int GetTickCount()
		{
			return Environment.TickCount;
		}
		/// <summary>
		/// Returns `later - earlier` for two `Environment.TickCount` values. When both values have
		/// the same sign, this is plain subtraction. When `later` is negative and `earlier` is
		/// positive, the count is treated as having wrapped past `int.MaxValue`. Example: later
		/// −2147483000 and earlier 2147483000 give 648 + 647 = 1295.
		/// </summary>
		private int TickDifference(int later, int earlier)
		{
			if ((0 <= later && 0 <= earlier) || (later <= 0 && earlier <= 0))
			{
				return later - earlier;
			}
			if (later < 0)
			{
				return later - -2147483648 + (2147483647 - earlier);
			}
			return later - earlier;
		}
	}
}
