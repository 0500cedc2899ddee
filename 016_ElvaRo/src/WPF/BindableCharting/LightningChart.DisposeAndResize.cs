/*
 * Tears down the chart control and manages its resizing, and also draws a horizontal scroll bar.
 * Dispose(bool) raises m_bDisposing first, which makes the resize handler and the resize timer
 * tick return early, and then unhooks events and releases resources. A size change is applied in
 * one of two ways: the chart resizes and redraws at once, or, with update-on-resize off, drawing
 * is suspended and a timer is restarted so that only the final size of a burst is applied.
 * DoResize records the target pixel size and a pending flag. ResizeOnDrawChartMain runs during
 * drawing, resets the devices and lays out the views again. FreeAllDrawData drops cached draw data
 * everywhere so the next draw rebuilds it.
 */
using ChartType = ElvaRo.WPF.BindableCharting.ActiveView; // m_chartType's type
using ElvaRo.Common.InternalExtensions;
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using DXGI1 = SharpDX.DXGI;
using Resource = SharpDX.DXGI.Resource;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	// [Description, DefaultProperty] stand on the other half of this partial class (GCF.LanneRen.cs).
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{

        /// <summary>
        /// Releases the map item name, shadow, title and city-shape data. With Disposing true, each
        /// element is disposed and its references dropped before the lists are cleared. With false,
        /// the elements are not touched. In both cases the four list fields end up null, so later
        /// code must treat the map lists as absent rather than empty.
        /// </summary>
        internal void DisposeMapData(bool Disposing)
        {
            if (Disposing)
            {
                //delete all data and empty lists
                if (m_listMapItemNames != null)
                {
                    foreach (var drawItem in m_listMapItemNames)
                    {
                        if (drawItem != null)
                        {
                            drawItem.Dispose();
                            // After Dispose, the item's font and related-object references are
                            // cleared, so the disposed item no longer refers to those objects.
                            drawItem.m_font = null;
                            drawItem.m_objectRelated = null;
                            drawItem.m_titleRelated = null;
                        }
                    }
                    m_listMapItemNames.Clear();
                }
                if (m_listMapItemNameShadows != null)
                {
                    foreach (var shadow in m_listMapItemNameShadows ?? EmptyList<TextShadow>.Value)
                    {
                        shadow.Dispose();
                    }
                }
                if (m_listMapItemNameShadows != null)
                {
                    m_listMapItemNameShadows.Clear();
                }
                ElvaRo.RenderingEngine.DrawData.Dispose(m_listCityShapeDrawData);
                if (m_listMapItemTitles != null)
                {
                    foreach (var itemTitle in m_listMapItemTitles ?? EmptyList<ElvaRo.WPF.BindableCharting.Maps.MapItemTitle>.Value)
                    {
                        itemTitle.Dispose();
                        // SetCurrentValue clears the font dependency property without replacing a
                        // binding that may be set on it.
                        itemTitle.SetCurrentValue(TitleBase.FontProperty, null);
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
        /// Handler for Dispatcher.ShutdownStarted, which Dispose(bool) removes, so the chart
        /// disposes itself when its dispatcher shuts down.
        /// </summary>
        private void DisposeWPF(object sender, EventArgs e)
        {
            this.Dispose();
        }
		/// <summary>
		/// Finalization is suppressed before the managed-path cleanup runs, so the runtime does not
		/// call a finalizer for this instance afterwards.
		/// </summary>
		public void Dispose()
		{
            System.GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Teardown runs in a fixed order. It raises the disposing flag, unhooks handlers when
		/// Disposing is true, clears the cursor and the pending resize, releases common resources,
		/// and then decrements the total chart count. m_bDisposed guards that decrement, so a
		/// second call repeats the cleanup steps but leaves the count unchanged.
		/// </summary>
		private void Dispose(bool Disposing)
		{
            // Set before anything else so that HandleRenderSizeChanged and the resize timer tick,
            // which both check this flag, stop reacting while resources are being released.
            m_bDisposing = true;
            if (Disposing)
            {
                // Clearing DataContext detaches the control's inherited bindings from their data
                // source.
                this.DataContext = null;
                this.Loaded -= this.ControlLoadedWPF;
                this.KeyDown -= this.OnKeyDown;
                this.KeyUp -= this.OnKeyUp;

                // Resetting both transforms to identity removes any transform objects a caller
                // assigned to the control.
                this.LayoutTransform = System.Windows.Media.Transform.Identity;
                this.RenderTransform = System.Windows.Media.Transform.Identity;
                this.Dispatcher.ShutdownStarted -= DisposeWPF;
                this.Initialized -= LanneRen_Initialized;
                this.MouseWheel -= LanneRen_MouseWheel;
                this.MouseEnter -= LanneRen_MouseEnter;
                this.MouseLeave -= LanneRen_MouseLeave;
                this.PreviewKeyDown -= LanneRen_PreviewKeyDown;
                // Only managed-path disposals are counted here, because a Dispose(false) call
                // skips this whole block.
                m_iDisposedChartsCount++;
            }
            //Dispose all unmanaged objects
            m_cursorStoredByEffectTimer = null;
            // Drops the size stored by HandleRenderSizeChanged, so no pending resize size outlives
            // the chart.
            m_resizeEventArgs = RectangleRD.Empty;  //resize 
            DisposeCommon(Disposing);
            if (!m_bDisposed)
            {
                // The decrement happens inside the argument, so m_iTotalChartCount already holds
                // the new value when UpdateTotalChartCount receives it.
                UpdateTotalChartCount(m_iTotalChartCount -= 1, Disposing);
            }
            m_bDisposed = true;

		}

		/// <summary>
		/// Entry point for render size changes, given in DIPs. With m_bUpdateOnResize set, it frees
		/// draw data, resizes, and redraws only when the device is usable. Otherwise it debounces:
		/// drawing is suspended, the size is stored, and a DispatcherTimer is restarted on every
		/// call, so the tick fires only once the size has stopped changing for the interval.
		/// Example: with a 200 ms interval and size events every 50 ms for half a second, there is
		/// a single tick, about 200 ms after the last event.
		/// </summary>
		void HandleRenderSizeChanged(double width, double height)
		{
			if (m_bDisposing)
			{
				return;
			}
			if (m_renderOptions != null && m_renderOptions.m_bUpdateOnResize)
			{

                // DPI is refreshed before DoResize so that its DIP-to-pixel conversion uses the
                // current system DPI.
                DpiHelper.UpdateDpiFromSystem();
				FreeAllDrawData();
				DoResize(width, height);

				if (m_deviceState == DeviceState.DeviceAvailable || m_deviceState == DeviceState.DeviceAvailableOccluded)
				{
					// An occluded device still counts as available, so the chart is redrawn even
					// while its window is covered.
					DrawChart();
					this.InvalidateVisual();
				}
			}
			else
			{
                // The same lock guards the rendering state in the tick handler, which restores the
                // state set here.
                lock (m_renderingStateLock)
                {
                    // The flag makes BeginUpdateInternal run once per resize burst. The tick
                    // handler re-arms the flag and decrements m_iBeginEndUpdateCount.
                    if (m_bEnableBeginUpdateCountOnResizeTimer)
                    {
                        m_bEnableBeginUpdateCountOnResizeTimer = false; //first begin
                        BeginUpdateInternal();
                    }
                    // Any state other than an explicit DrawingDisabled becomes
                    // DrawingDisabledByResize.
                    if (m_renderingState != RenderingState.DrawingDisabled)
                    {
                        //note this state to allow the animation rendering
                        m_renderingState = RenderingState.DrawingDisabledByResize;
                    }
                }
				// Stored for the parameterless DoResize(). The tick itself reads ActualWidth and
				// ActualHeight instead.
				m_resizeEventArgs = new RectangleRD(0, 0, (float)width, (float)height);

				if (m_timerResizeUpdate == null)
				{
					m_timerResizeUpdate = new System.Windows.Threading.DispatcherTimer();
					m_timerResizeUpdate.Tick += m_timerResizeUpdate_Tick;
				}
				m_timerResizeUpdate.Stop(); 			// Restart timer.
				if (m_renderOptions != null) 		// Chart can be delayed during animation initialization.
				{
					// This TimeSpan constructor reads m_iUpdateOnResizeTimeInterval as
					// milliseconds.
					m_timerResizeUpdate.Interval = new TimeSpan(0, 0, 0, 0, m_renderOptions.m_iUpdateOnResizeTimeInterval);
				}
				else
				{
					// 1 sec is used as default time, until animation initialization has finished (is able to tell time which is wished for UpdateOnResizeInterval).
					m_timerResizeUpdate.Interval = new TimeSpan(0, 0, 0, 0, 1000);
				}
				m_timerResizeUpdate.Start(); 		// start timer
			}
		}

		/// <summary>
		/// Applies a debounced resize. The timer is stopped so it fires once per burst, draw data
		/// is freed, and the begin-update flag is re-armed. Under the shared lock, the begin-update
		/// count is undone and drawing is re-enabled if it was disabled by resize or explicitly.
		/// Only when drawing ends up enabled is the control's current actual size applied and the
		/// chart fully repainted. The stored pending size is cleared either way.
		/// </summary>
		void m_timerResizeUpdate_Tick(object sender, EventArgs e)
		{
            if(m_bDisposing)
            {
                return;
            }
			m_timerResizeUpdate.Stop();
			// Free data
			FreeAllDrawData();

			this.m_bEnableBeginUpdateCountOnResizeTimer = true;   //allow begin again
			lock (m_renderingStateLock)
			{
				m_iBeginEndUpdateCount--;
				if (m_renderingState == RenderingState.DrawingDisabledByResize ||
					m_renderingState == RenderingState.DrawingDisabled)
				{
					m_renderingState = RenderingState.DrawingEnabled;
				}
			}
            // Read after the lock is released. For any state other than the two disabled ones, the
            // resize and repaint are skipped.
            if(m_renderingState == RenderingState.DrawingEnabled) //this condition is required
			{
                DoResize(this.ActualWidth, this.ActualHeight);
				FullRepaint();
			}
            m_resizeEventArgs = RectangleRD.Empty;  //resize 
		}

		/// <summary>
		/// Internal resizing
		/// </summary>
		internal void DoResize()
		{
			var resizeEventArgs = m_resizeEventArgs;// copy needed since singlethreading
			// The stored width and height go to DoResize with its default of DIP units, matching
			// the DIP size that HandleRenderSizeChanged stored.
			float width = resizeEventArgs.Width;
			float height = resizeEventArgs.Height;
			this.DoResize(width, height);
		}

		/// <summary>
		/// Resizing.
		/// </summary>
		internal bool DoResize(double newWidth, double newHeight, bool paramsInDips = true)
		{
			// Only m_bDisposed is checked, so a resize on a disposed chart throws, while calls
			// made before Dispose(bool) completes pass through.
			if (m_bDisposed)
			{
                throw new ChartException(this, MessageType.DisposedObjectAction, "Resizing disposed chart.", true);
			}

            UpdateDPI();

			// InitializeResize returns true only for a pixel-unit request that repeats the last
			// stored size. In that case only the WPF image is recreated and the method reports
			// success without recomputing sizes.
			if (InitializeResize(newWidth, newHeight, paramsInDips))
			{
				CreateWpfImageAndSetControlContent();
				return true;
			}

			// InitializeResize already converted and stored these sizes. The conversion is
			// repeated here on the caller's original values, which gives the same pixels while
			// DpiHelper's state is unchanged.
			if (paramsInDips)
			{
				newWidth = DpiHelper.DipToPx(newWidth, false);
				newHeight = DpiHelper.DipToPx(newHeight, true);
			}

			// Pixel sizes are truncated, not rounded: 150.7 becomes 150.
			m_iResizeWidth = (int)newWidth;
			m_iResizeHeight = (int)newHeight;
			bool bResizePossibleInDrawChartMain = false;

			// Resizing on next drawing cycle regardless rendering options. (Cycle is restarted or chart is frozen.)
			if (!m_bRenderingPending ||     // also Freeze sets it
				m_bCaptureImage ||
				m_bHeadlessMode)
			{
				// Resizing must be done in this DrawChart() method when capturing, so ResizeOnDrawChartMain is not called.
				// Program has to call DrawChart() like Bitmap method Control.Update().
				// Rendered bitmap can also be sometimes resized with DrawChartMain().


				if (m_bHeadlessMode &&
					!bResizePossibleInDrawChartMain)
				{
					// Headless has no resize event.
					DoDrawChart();
					// Headless mode draws at once, and the true result tells the caller the resize
					// was carried out by that draw. Apart from the early return above, every other
					// path returns false.
					bResizePossibleInDrawChartMain = true;
				}
			}

			return bResizePossibleInDrawChartMain;
		}

		/// <summary>
		/// Initializes chart resize procedure.
		/// </summary>
		bool InitializeResize(double newWidth, double newHeight, bool paramsInDips)
		{
			// The repeat check applies only to pixel-unit calls, because the stored values are the
			// raw arguments. An identical pixel request returns true and skips the rest, while DIP
			// calls always fall through and overwrite the stored values.
			if (!paramsInDips && m_dSetWidthAtResize == newWidth && m_dSetHeightAtResize == newHeight)
				return true;

			m_dSetWidthAtResize = newWidth;
			m_dSetHeightAtResize = newHeight;
			if (paramsInDips)
			{
				newWidth = DpiHelper.DipToPx(newWidth, false);
				newHeight = DpiHelper.DipToPx(newHeight, true);
			}
			m_iResizeWidth = (int)newWidth;
			m_iResizeHeight = (int)newHeight;
			// The |= operator keeps an already pending resize pending. A new one is flagged only
			// when the pixel size differs from the client size: with a client of 800x600, a
			// request of 800x601 sets the flag, while 800x600 leaves it as it was.
			m_bResizePending |= 
			    m_iClientSizeW != m_iResizeWidth ||
				m_iClientSizeH != m_iResizeHeight;
			return false;
		}

		/// <summary>
		/// Performs the actual resize during drawing. It frees draw data without the engine-change
		/// reason, records the new client size and rebuilds the WPF image. Then, unless the chart
		/// is disposing or still constructing, it resets the rendering devices to the new size and
		/// lays out titles and views again. Returns true only when the reset did not fail and the
		/// device state is DeviceAvailable, so an occluded device or a failure gives false.
		/// </summary>
		internal bool ResizeOnDrawChartMain(int width, int height)
		{
			m_bDrawingFirstTime = true;
			FreeAllDrawData(
                engineChanging: false);
			//remember resized width and height
			m_iClientSizeW = width;
			m_iClientSizeH = height;

			CreateWpfImageAndSetControlContent();

			// The client size and the image are updated before this check, so a disposing or
			// constructing chart still records its size and only the device work is skipped.
			if (m_bDisposing || m_bConstructorRunning)
			{
				return false;
			}

            bool bResizeFailed = false;
            bool bNonEmptyArea = width != 0 && height != 0; //fix for SharpDX.SharpDXException: HRESULT: [0x887A0001], Module: [Unknown], ApiCode: [DXGI_ERROR_INVALID_CALL/InvalidCall], Message: Unknown , when other dimension is 0 with D3D11
            // A zero width or height skips every device step and leaves the devices at their old
            // size. m_bResizePending is still cleared below.
            if (bNonEmptyArea)
            {
                // Persistence layer textures are saved before the device objects are freed and the
                // device is reset.
                SavePersistenceLayerTextures();

                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddFillWholeArea);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddFillChartStencil);
                InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);

                if (m_rd != null)		//if device exists
                {
                    FreeDeviceRecreateDirectXObjects(FreeDrawDataReason.Resize);

                    try
                    {
                        // A false result means the device could not be reset in place. It is
                        // disposed and m_bDeviceCreatePending flags it for later creation, but the
                        // resize does not count as failed.
                        if (!m_rd.ResetDevice(width, height, m_bIsXP)) //resetDevice
                        {
                            DisposeDevices(true);
                            m_bDeviceCreatePending = true;
                        }
                        else
                        {
                            if (m_rd != null)
                            {
                                m_rd.SetSizeChanged(true);
                            }
                            UpdateDPI();
                        }
                    }
                    catch (SharpDX.SharpDXException ex)
                    {
                        // Only out-of-memory is passed to the chart's message handler. Every
                        // caught exception leads to disposing the devices, scheduling their
                        // recreation on a timer and marking the resize as failed.
                        if (ex.ResultCode == SharpDX.Result.OutOfMemory)
                        {
                            HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, ex.Source, ex.Message, ex.StackTrace, false, ex);
                        }
                        DisposeDevices(true);
                        RecreateRenderDeviceWithTimer();
                        bResizeFailed = true;
                    }
                    catch
                    {
                        //Free devices and create them again
                        DisposeDevices(true);
                        RecreateRenderDeviceWithTimer();
                        bResizeFailed = true;
                    }
                }
                if (m_reGDI != null)
                {
                    // The GDI engine, when present, is reset as well, whatever the result above.
                    m_reGDI.ResetDevice(width, height, m_bIsXP);
                }
                ResetTitlePosition();
                if (m_viewXY != null)
                {
                    // Margins are flagged for automatic recalculation before the XY view lays
                    // itself out for the new size.
                    m_bUpdateAutomaticMargins = true;
                    m_viewXY.Resize();
                }

                SizeChangedInt(); // reset other views
            }

            // This overwrites the true that SizeChangedInt just set. After a successful resize
            // nothing stays pending, while a failed one stays pending for another attempt.
            m_bResizePending = bResizeFailed;
			bool bResizePerformedCallFlipFinishedWhenCompleted = !bResizeFailed && m_deviceState == DeviceState.DeviceAvailable;

			return bResizePerformedCallFlipFinishedWhenCompleted;

		}

		/// <summary>
		/// Marks a resize as pending and passes the stored pixel size to the active view, if there
		/// is one.
		/// </summary>
		void SizeChangedInt()
		{
			m_bResizePending = true;
			if (m_activeView != null)
				m_activeView.SizeChanged(m_iResizeWidth, m_iResizeHeight);
		}

		/// <summary>
		/// Create full size rectangle for enable beyond chart drawings.
		/// </summary>
		/// <param name="iWidth">Width of rectangle.</param>
		/// <param name="iHeight">Height of rectangle</param>
		void CreateChartFillStencil(int iWidth, int iHeight)
		{
			// Covers the whole client area from the origin: a client of 800x600 gives a rectangle
			// at (0,0) of size 800x600.
			RectangleRD clientAreaRect = new RectangleRD(0, 0, iWidth, iHeight);
			if (m_rd != null)
				if (m_deviceState == DeviceState.DeviceAvailable ||
					m_deviceState == DeviceState.DeviceAvailableOccluded)
				{
					// The stencil is built only on a usable device, occluded included. Otherwise
					// m_ddFillChartStencil keeps whatever it held.
					m_rd.MakeRectangle(clientAreaRect, 0, ColorRD.White, ColorRD.White, ref m_ddFillChartStencil);
				}
		}

		/// <summary>
		/// Called when chart, view, device or something similar needs DD updates.
		/// </summary>
		/// <param name="engineChanging">Used to tell, if Reset() or Flip() is called from SwitchRenderingEngine() </param>
		internal void FreeAllDrawData(bool engineChanging = false)
		{
			// Each nag overlay frees its own draw data through IDDContainer. The views, series,
			// scroll bars, fills and title follow, so the next draw rebuilds all of them.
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
				// Views receive the reason EngineChanged for an engine switch and None otherwise.
				m_view3D.FreeDrawData(engineChanging ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
			}
			if (m_viewXY != null)
			{
				m_viewXY.FreeDrawData(engineChanging ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
				m_viewXY.FreeStaticXGridDrawData();
				
				m_viewXY.FreeAllLegendBoxIconData();
				m_viewXY.PendingFreeLegendBoxIconData();
				m_viewXY.FreeAxesDrawData();
				m_viewXY.FreeAllBitmapFillTextures();
				if (m_viewXY.m_map != null)
				{
					m_viewXY.m_map.FreeDrawData(true);
				}
				// The map is marked dirty after its draw data is freed, so it is rebuilt on the
				// next draw.
				m_bMapDataDirty = true;
                if (m_viewXY.m_listPersistentRenderingLayers != null)
                {
                    foreach (ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingLayerBase persistentDrawLayer in m_viewXY.m_listPersistentRenderingLayers ?? EmptyList<ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingLayerBase>.Value)
                    {
                        // Persistent layers are disposed but stay in
                        // m_listPersistentRenderingLayers.
                        persistentDrawLayer.DisposeWithoutRemoving();
                    }
                }
			}
			if (m_viewPolar != null)
			{
				m_viewPolar.FreeDrawData(engineChanging ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
				m_viewPolar.FreeAllLegendBoxIconData();
				m_viewPolar.PendingFreeLegendBoxIconData();
			}
			if (m_viewSmith != null)
			{
				m_viewSmith.FreeDrawData(engineChanging ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
				m_viewSmith.FreeAllLegendBoxIconData();
				m_viewSmith.PendingFreeLegendBoxIconData();
			}
			if (m_viewPie3D != null)
			{
				m_viewPie3D.FreeDrawData(engineChanging ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
				m_viewPie3D.FreeAllLegendBoxIconData();
				m_viewPie3D.PendingFreeLegendBoxIconData();
			}
			FreeAllSeriesDrawData();
			FreeScrollBarDrawData();
			FreeAllFillDrawData();
			ResetTitlePosition();

			if (m_title != null)
			{
				m_title.FreeDrawData();
			}
			// A negative value means no enhanced-AA texture is allocated, the same test
			// DrawScrollBar applies to symbol textures.
			if (0 <= m_renderTargetTextureEnhancedAA)
			{
				InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);
			}
			// The whole-area fill, chart stencil and test pattern survive ordinary frees and are
			// dropped only for an engine change, which FullRepaint requests. ResizeOnDrawChartMain
			// disposes the first two itself.
			if (engineChanging)
			{
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddFillWholeArea);
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddFillChartStencil);
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddDrawTestPattern);
			}
			ElvaRo.RenderingEngine.DrawData.Dispose(m_listCityShapeDrawData);

			if (_evaluationNag != null && _evaluationNag._label != null && _evaluationNag._label.m_fill != null)
			{
				_evaluationNag._label.m_fill.FreeDrawData();
			}

			if (m_annotationMapPowered != null)
			{
				m_annotationMapPowered.FreeDrawData(engineChanging ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
			}

			// Needs to be done when 3D is using a Pie device.
			// Pie text can persist only if it is removed from both vector and bitmap devices.
			if (m_rd != null)
			{
				// The device is cast to RenderingEngine11 and its text buffers are cleared only
				// when GetDirectX returns the value held in FeatureNumberViewPie3D.
				if (m_rd.GetDirectX() == FeatureNumberViewPie3D)
				{
					(m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).ClearAllTextBuffers();
				}
			}
		}

		/// <summary>
		/// Repaints chart every time from scratch. 'DrawChart' method draws only updated parts of chart.
		/// </summary>
		public void FullRepaint()
		{
			// Reads the control's current DIP size and derives the client size from it before
			// freeing everything, engine-level draw data included, and drawing again.
			double newWidth = this.ActualWidth;
			double newHeight = this.ActualHeight;
			UpdateClientSizeFromDPI(newWidth, newHeight);
			// Update viewXY-member that may need update in recording mode.
			if (m_viewXY != null)
			{
				m_viewXY.UpdateDrawRoundGraphSegmentInfo();
			}

			FreeAllDrawData(engineChanging: true);
			ResetTitlePosition();
			DoDrawChart();

		}

		/// <summary>
		/// Lays out and draws one horizontal scroll bar. In ViewXY the bar spans the graph between
		/// the left and right margins and sits above, below or across the middle of the graph.
		/// Button, arrow and thumb draw data are built only when null and then reused, so new
		/// positions show only after that data is freed. The clip rectangle is widened to the whole
		/// client area while drawing and restored at the end.
		/// </summary>
		private void DrawScrollBar(HorizontalScrollBar scrollBar)
		{
			if (!scrollBar.m_bVisible)
				return;

            if (scrollBar != null)
            {
                scrollBar.SetSubNodeOwners(this);
            }

			//calculate Bar size and position
			int iBarX = scrollBar.m_offset.m_iX;
			int iBarW = (int)scrollBar.m_size.m_dWidth;
			int iBarY = scrollBar.m_offset.m_iY;
			int iBarH = (int)scrollBar.m_size.m_dHeight;
			if (m_chartType == (int)ChartType.ViewXY)
			{
				switch (scrollBar.m_alignment)
				{
					case HorizontalScrollBarAlignment.AboveGraph:
						// Example: a client width of 800 with margins of 60 and 20 gives a bar
						// width of 720, starting 60 pixels further right.
						iBarX += m_viewXY.m_iMarginLeft;
						iBarW = m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// Above the graph, the bar's bottom edge rests on the top margin.
						iBarY += m_viewXY.m_iMarginTop - (int)scrollBar.m_size.m_dHeight;
						break;
					case HorizontalScrollBarAlignment.BelowGraph:
						iBarX += m_viewXY.m_iMarginLeft;
						iBarW = m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						iBarY += m_iClientSizeH - m_viewXY.m_iMarginBottom;
						break;
					case HorizontalScrollBarAlignment.GraphCenter:
						iBarX += m_viewXY.m_iMarginLeft;
						iBarW = m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// Centred between the graph's top and bottom: a top margin of 40, client
						// height of 600 and bottom margin of 60 give a centre of (40+540)/2 = 290,
						// minus half the bar height.
						iBarY += (m_viewXY.m_iMarginTop + (m_iClientSizeH - m_viewXY.m_iMarginBottom)) / 2 - (int)scrollBar.m_size.m_dHeight / 2;
						break;
				}
			}


			//calculate Button size and position
			bool bDrawScrollBox = true;
			int iScrollBoxX = 0;
			int iScrollBoxY = 0;
			int iScrollBoxW = 0;
			int iScrollBoxLength = 0;
			int iScrollBoxH = 0;

			int iButtonXdelta = (int)scrollBar.m_buttonOptions.m_dWidth;
			int iButtonYdelta = (int)scrollBar.m_buttonOptions.m_dHeight;
			int iButtonY2 = iBarY + (iBarH - iButtonYdelta) / 2;
			if (scrollBar.m_buttonOptions.m_bAutoSize == true)
			{
				// Auto-sized buttons are squares whose side is the bar height, aligned to the
				// bar's top.
				iButtonXdelta = iBarH;
				iButtonYdelta = iButtonXdelta;
				iButtonY2 = iBarY;
			}
			//calculate button width and height based on bar bounds
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = iButtonXdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = iButtonYdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

			//calculate free space to draw scroll box in
			int iPossibleW = iBarW - iButtonXdelta * 2;

			//check if scrollbox should be drawn at all
			if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
			{
				// When one page is larger than the whole range, no thumb is drawn.
				bDrawScrollBox = false;
			}
			else
			{
				//calculate thumb size
				iScrollBoxLength = (int)(iPossibleW * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
				if (iScrollBoxLength < 1)
				{
					iScrollBoxLength = 1;
				}
				iScrollBoxW = iScrollBoxLength;
				if (iScrollBoxW < 10)
				{
					iScrollBoxW = 10;
				}
				//calculate thumb X position
				int iScrollBoxQuantum = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
				// Example: value 50 in 0..100 on a 168 px track gives position 84. The position is
				// clamped so the thumb never passes the right button, here at most 168-17 = 151.
				int iScrollBoxPos = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * iPossibleW / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
				if (iScrollBoxPos > iPossibleW - iScrollBoxW)
				{
					iScrollBoxPos = iPossibleW - iScrollBoxW;
				}
				iScrollBoxX = iBarX + iButtonXdelta + iScrollBoxPos;
				iScrollBoxH = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				if (scrollBar.m_scrollThumbOptions.m_bAutoSize == true)
				{
					iScrollBoxH = iBarH;
				}
				//calculate thumb Width and height based on bar bounds
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = (int)(iScrollBoxW - (2 * iScrollBoxQuantum));
				// The thumb shape is shrunk by twice its border width, the same rule the buttons
				// follow.
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = (int)(iScrollBoxH - (2 * iScrollBoxQuantum));
				iScrollBoxY = iBarY + (iBarH - iScrollBoxH) / 2;
			}


			//clipping
			RectangleRD drawRect = m_rd.GetClipRect();
			m_rd.SetClipRect(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH));

			//set scroll bar rect
			scrollBar.m_rectBar = new RectangleRD(iBarX, iBarY, iBarW, iBarH);

			//draw focus frame
			if (scrollBar.m_bFocused && scrollBar.m_ddFocusRect == null)
			{
				float x = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0);
				float addition = 0;
				if (scrollBar.m_border.m_style == BorderType.Outer)
				{
					x += (float)scrollBar.m_border.m_dWidth;
					addition = (float)scrollBar.m_border.m_dWidth;
				}
				ElvaRo.RenderingEngine.DrawData.Dispose(scrollBar.m_ddFocusRect);
				scrollBar.m_ddFocusRect = m_rd.MakeBorderRectDrawData(
					 new RectangleRD(iBarX - x, iBarY - x,
						  (float)(iBarW + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth),
						  (float)(iBarH + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth)),
					 true, (float)scrollBar.m_lineStyle.m_dWidth, ((LinePattern)scrollBar.m_lineStyle.m_enumPattern).ToRenderingType(), scrollBar.m_lineStyle.m_iPatternScale,
					 ((LineAntialias)scrollBar.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), scrollBar.m_lineStyle.m_color.ToArgb(),
					 scrollBar.m_lineStyle.m_enumJointMitering);
			}

			if (scrollBar.m_ddButton1 == null ||
				 scrollBar.m_ddButton2 == null)
			{
				//draw buttons
				ColorRD c1 = scrollBar.m_buttonOptions.m_buttonShape.m_color1;
				ColorRD c2 = scrollBar.m_buttonOptions.m_buttonShape.m_color2;
				// A pressed button 1 under the mouse is built with its two colours swapped. The
				// colours are put back straight after, so the shared button options stay
				// unchanged.
				if ((scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button1Down) &&
					(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.Button1))
				{
					scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c1;
				}
				// Each button is a single shape centred in its square, half a button width in from
				// the bar's end.
				PointFloat[] arPoints = new PointFloat[1] { new PointFloat((float)(iBarX + (iButtonXdelta / 2.0)), (float)(iButtonY2 + (iButtonYdelta / 2.0))) };
				m_rd.MakeShapeListDrawData (ref scrollBar.m_ddButton1,  arPoints.ToRenderingType(), scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c2;
				if ((scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button2Down) &&
					(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.Button2))
				{
					scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.m_ddButton2 , (new PointFloat[1] {new PointFloat((float)(iBarX + iBarW - (iButtonXdelta / 2.0)), (float)(iButtonY2 + (iButtonYdelta / 2.0)))}).ToRenderingType(), scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c2;
			}

			if (scrollBar.m_ddButton1Icon == null ||
				 scrollBar.m_ddButton2Icon == null)
			{
				//draw left/right arrows
				float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				// Both arrows share one symbol, which is turned 180 degrees for the left arrow and
				// restored before the right one.
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
				int xAdd = 0, yAdd = 0;
				// A pressed button shifts its arrow by one pixel right and down.
				if (scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button1Down)
				{
					xAdd = 1;
					yAdd = 1;
				}
				if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
				{
					// Bitmap symbols need a texture, which is created when none is allocated or
					// the previous one was disposed.
					if (scrollBar.m_buttonOptions.m_symbol.m_texture < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_texture))
					{
						scrollBar.m_buttonOptions.m_symbol.m_texture = m_rd.CreateTexture(
							scrollBar.m_buttonOptions.m_symbol.m_bitmapData,
							scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
					}
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.m_ddButton1Icon, (new PointFloat[1] {new PointFloat((float)(iBarX + (iButtonXdelta / 2.0) + xAdd), (float)(iButtonY2 + (iButtonYdelta / 2.0) + yAdd))}).ToRenderingType(), scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
				xAdd = yAdd = 0;
				if (scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button2Down)
				{
					xAdd = 1;
					yAdd = 1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.m_ddButton2Icon, (new PointFloat[1] {new PointFloat((float)(iBarX + iBarW - (iButtonXdelta / 2.0) + xAdd), (float)(iButtonY2 + (iButtonYdelta / 2.0) + yAdd))}).ToRenderingType(), scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
			}

			if (scrollBar.m_ddScrollThumb == null)
			{
				//draw thumb
				ColorRD c1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1;
				ColorRD c2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2;
				// The thumb is built with swapped colours while it is dragged, or while a
				// selection is made with the mouse over it.
				bool bXyz = (scrollBar.m_eState == ScrollBarBase.ScrollBarState.DraggingScrollThumb ||
									(scrollBar.m_interactionState == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.ScrollBox));
				if (bXyz == true)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = c2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = c1;
				}
				PointFloat[] arPoints = new PointFloat[1] { new PointFloat(iScrollBoxX + (iScrollBoxW / 2), iScrollBoxY + (iScrollBoxH / 2)) };
				m_rd.MakeShapeListDrawData(
				    ref scrollBar.m_ddScrollThumb,       
					arPoints.ToRenderingType(), scrollBar.m_scrollThumbOptions.m_buttonShape.ToPointShapeData(),
					false, false, null, PointColoringTarget.Off);
				if (bXyz == true)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = c1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = c2;
				}
			}

			if (scrollBar.m_bFocused)
			{
				m_rd.DrawWithDrawData(scrollBar.m_ddFocusRect);
			}

			PointFloat pFill = new PointFloat(0.5F, 0.5F);
			RectangleRD rectVis = new RectangleRD(iBarX, iBarY, iBarW, iBarH);

			// Background and border are drawn after the focus frame and before the buttons, icons
			// and thumb, which end up on top of them.
			DrawRectFillRotatedBordered(rectVis, pFill.ToRenderingType(), scrollBar.m_backgroundFill, false,
				RectangleRD.Empty, 0,
				scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_color1, scrollBar.m_border.m_color2, false);

			bool AA = false;
			// Oval buttons are antialiased. The arrow icons are drawn with antialiasing on in
			// either case, and it is switched off again afterwards.
			if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
			{
				AA = true;
			}
			if (AA == true)
			{
				m_rd.EnableAntiAlias(true);
			}

			m_rd.DrawWithDrawData(scrollBar.m_ddButton1);
			m_rd.DrawWithDrawData(scrollBar.m_ddButton2);
			if (AA == false)
			{
				m_rd.EnableAntiAlias(true);
			}
			m_rd.DrawWithDrawData(scrollBar.m_ddButton1Icon);
			m_rd.DrawWithDrawData(scrollBar.m_ddButton2Icon);
			m_rd.EnableAntiAlias(false);

			if (bDrawScrollBox == true)
			{
				AA = false;
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					AA = true;
				}
				if (AA == true)
				{
					m_rd.EnableAntiAlias(true);
				}
				m_rd.DrawWithDrawData(scrollBar.m_ddScrollThumb);
				if (AA == true)
				{
					m_rd.EnableAntiAlias( false);
				}
			}
			// Restores the clip rectangle saved before drawing.
			m_rd.SetClipRect(drawRect);
		}
	}
}
