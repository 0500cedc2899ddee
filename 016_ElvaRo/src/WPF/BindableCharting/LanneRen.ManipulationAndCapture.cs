/*
 * Handles multi-touch gestures, window messages and image capture for the chart control.
 * OnManipulationDelta collects the scale and translation of every delta, but acts at most once
 * every 20 ms. When it acts, it finds the two finger points and sends zoom and pan to the active
 * view (XY, 3D, pie 3D, polar or Smith). It then raises a change notice, restores the begin/end
 * update counter and clears the collected values. A window-procedure hook, installed once on the
 * control's HwndSource, reacts to DPI-change and display-change messages. CaptureToBitmap asks the
 * rendering device for a snapshot, and CaptureToFile encodes that snapshot in a format chosen from
 * the file name.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using static ElvaRo.WPF.BindableCharting.Views.View2D; // nested ZoomPanState2D
namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Private Classes and Structs

		/// <summary>
		/// Pairs a DirectX version with a hardware or software choice; both members throw
		/// NotImplementedException for any version other than DX9 or DX11.
		/// </summary>
		private struct EngineInfo
		{
			public DxVersionEnum DxVersion;

			public bool Hardware;

			public int DxVersionInt
			{
				get
				{
					switch (DxVersion)
					{
						case DxVersionEnum.DX9:
							return 9;
						case DxVersionEnum.DX11:
							return 11;
						default:
							throw new NotImplementedException("DxVersionEnum contains unrecognized value");
					}
				}
			}

			/// <summary>
			/// Combines version and Hardware into one device type, e.g. DX11 with Hardware false
			/// gives SoftwareOnlyD11.
			/// </summary>
			public RendererDeviceType GetRenderDevType()
			{
				switch (DxVersion)
				{
					case DxVersionEnum.DX9:
						return Hardware ? RendererDeviceType.HardwareOnlyD9 : RendererDeviceType.SoftwareOnlyD9;
					case DxVersionEnum.DX11:
						return Hardware ? RendererDeviceType.HardwareOnlyD11 : RendererDeviceType.SoftwareOnlyD11;
					default:
						throw new NotImplementedException("Unrecognized options on EngineInfo. Could not determine RenderDeviceType");
				}
			}
		}

		#region ChangedPropertiesForResizeRedraw class
		/// <summary>
		/// Groups the rendering optimization, pixel size, margin, update type, draw-timer flag and
		/// file-saving settings (file name, GDI flag, antialias options) into one object.
		/// </summary>
		private class ChangedSizeRenderingOldValues
		{
			public Map.RenderingOptimization RenderingOptimization;
			public int Width, Height;
			public Thickness Margin;
			
			public ChartUpdateTypes UpdateType;
			
			public bool NeedToStartDrawTimer;

			public bool SavingToFile;
			public bool GDIRendering;
			public string FileName;
			public BitmapAntialiasOptions AntialiasOptions;
		}
	#endregion

		#endregion

		/// <summary>
		/// Occurs when color theme changes.
		/// </summary>
		public class ColorThemeChangedEvent : EventArgs
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="theme"></param>
			public ColorThemeChangedEvent(ColorTheme theme)
			{
				this.Theme = theme;
			}

			/// <summary>
			/// Event data, current color theme.
			/// </summary>
			public ColorTheme Theme { get; set; }
		}

		#region Private methods

		/// <summary>
		/// Handler of ManipulationInertiaStarting (registered in the constructor): marks the inertia phase, the only place
		/// m_bManipulationInertia is set. While it is set OnManipulationDelta keeps processing one-contact inertial deltas and
		/// OnMouseMove consumes the next move and clears it.
		/// </summary>
		private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
		{
			m_bManipulationInertia = true;
		}

		// Since LanneRen now uses its own coordinate system, that differs from WPF default, manipulation handling needs some overriding.
		// This overriding of OnManipulationDelta fixes that.
		/// <summary>
		/// Gets notified of a finger manipulation.
		/// </summary>
		/// <param name="e">ManipulationDeltaEventArgs</param>
		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
		{
			// If any part of the event data is missing, an informational message is reported and
			// the event goes to the base class without touching gesture state.
			if (e == null || e.DeltaManipulation == null || e.Device == null || e.Manipulators == null)
			{
				HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, "Skipping finger event handling.", "Some elements are not valid on delivered information, and thus the event handling has been skipped. This might affect usability of the application");
				base.OnManipulationDelta(e);
				return;
			}

			// Manipulators can only be enumerated, so the contacts are counted by walking through
			// them.
			int iCountOfManipulators = 0;
			foreach (IManipulator manipulator in e.Manipulators)
			{
				iCountOfManipulators++;
			}

			if (2 < iCountOfManipulators)
			{
				HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, "Too many control points on finger gesture.", "Lanneren currently supports only 2 finger gestures. Only first two of the points used in processing the finger gesture.");
				iCountOfManipulators = 2;
			}

			// A lone contact outside inertia, before any gesture was handled, is not treated as a
			// gesture; cancelling a non-inertial delta lets WPF promote that touch to mouse input.
			if (iCountOfManipulators < 2 && m_bManipulationInertia == false && m_bManipulationHandled == false)
			{
				if (e.IsInertial == false)
					e.Cancel();
				base.OnManipulationDelta(e);
				return;
			}

			// Scale is multiplied and translation summed on every delta, including throttled ones,
			// so movement between processed events is not lost; translation is scaled by DPI, and
			// X is negated for right-to-left flow.
			m_scaleProduct.X *= e.DeltaManipulation.Scale.X;
			m_scaleProduct.Y *= e.DeltaManipulation.Scale.Y;
			if (FlowDirection == System.Windows.FlowDirection.LeftToRight)
				m_translationSum.X += (float)(e.DeltaManipulation.Translation.X * m_fDPIXCoeff);
			else
				m_translationSum.X -= (float)(e.DeltaManipulation.Translation.X * m_fDPIXCoeff);
			m_translationSum.Y += (float)(e.DeltaManipulation.Translation.Y * m_fDPIYCoeff);
			// Throttle: the stopwatch restarts only after a view update, so within 20 ms of the
			// last update deltas are just collected.
			if (20 > m_stopWatchUpdateManipulationDeltaInterval.ElapsedMilliseconds)
			{
				base.OnManipulationDelta(e);
				return;
			}

			// From here on, single-contact deltas also pass the check above.
			m_bManipulationHandled = true;

			bool bUpdatingViewOrViewRectangleInThisMethod = false;
			// Saved so the counter increment made during zooming can be undone once the update is
			// done.
			int iEntryBeginEndUpdateCount = m_iBeginEndUpdateCount;
	
			bool bZoomEnable = false, bPanEnable = false;
			double dDistanceBetweenFingersThisEvent =
				UpdateManipulationPoints(e);

			// If UpdateManipulationPoints reports NaN, last points are synced to current ones and
			// nothing else runs.
			if (double.IsNaN(dDistanceBetweenFingersThisEvent))
			{
				m_aLastPoints[0] = m_aCurrentPoints[0];
				m_aLastPoints[1] = m_aCurrentPoints[1];
				base.OnManipulationDelta(e);
				return;
			}

			// On the first processed delta of a gesture, last points and zoom points are seeded
			// with the current points, so the first movement is measured from here.
			if (!m_bManipulationRunning)
			{
				m_bManipulationRunning = true;

				m_bStartPanning = true;
				m_aLastPoints[0] = m_aCurrentPoints[0];
				m_aLastPoints[1] = m_aCurrentPoints[1];

				//Set both last zoom and last points variables to current points at manipulation start.
				m_aLastZoomPoints[0] = m_aCurrentPoints[0];
				m_aLastZoomPoints[1] = m_aCurrentPoints[1];

				UpdateManipulationStartPoint(m_aCurrentPoints);
			}

			double dManipulationSensRange = 2;
			if (m_chartType == ActiveView.ViewXY)
				dManipulationSensRange = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;
			else if (m_chartType == ActiveView.View3D)
				dManipulationSensRange = m_view3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
			else if (m_chartType == ActiveView.ViewPie3D)
				dManipulationSensRange = m_viewPie3D.m_zoomPanOptions.m_dMultiTouchSensitivity;

			// Both points' movements are summed and must reach √2 × sensitivity (2 gives about
			// 2.83). Last points stay unchanged below that, so small moves add up until they cross
			// it.
			double dMovedDistance = MathRoutines.DistanceOfPoints(m_aCurrentPoints[0], m_aLastPoints[0])
				+ MathRoutines.DistanceOfPoints(m_aCurrentPoints[1], m_aLastPoints[1]);
			if (dMovedDistance < Sqrt2 * dManipulationSensRange)
			{
				base.OnManipulationDelta(e);
				return;
			}

			//Calculate translation value on X-axis.
			float fTransX = (m_aLastPoints[0].X - m_aCurrentPoints[0].X + m_aLastPoints[1].X - m_aCurrentPoints[1].X) / 2;
			//Calculate translation value on Y-axis.
			float fTransY = (m_aCurrentPoints[0].Y - m_aLastPoints[0].Y + m_aCurrentPoints[1].Y - m_aLastPoints[1].Y) / 2;
			m_aLastPoints[0] = m_aCurrentPoints[0];
			m_aLastPoints[1] = m_aCurrentPoints[1];
			
			//Calculate current touch move x and y positions.
			m_fTouchMoveX = (m_aLastPoints[0].X + m_aLastPoints[1].X)/2;
			m_fTouchMoveY = (m_aLastPoints[0].Y + m_aLastPoints[1].Y)/2;


			// When this lookup returns false, no zoom or pan happens for this delta.
			if (!GetZoomAndPanEnableFromZoomPanOptions(ref bZoomEnable, ref bPanEnable))
			{
				base.OnManipulationDelta(e);
				return;
			}

			uint iEventId = 0;

			double dScaleFactor;
			if (bZoomEnable)
			{
				// The counter is raised under the rendering lock while views change; the value
				// saved on entry is written back at the end.
				lock (m_renderingStateLock)
				{
					m_iBeginEndUpdateCount++;
				}

				// For 3D views only which side of 1 this product lies on matters: 0.9 zooms in
				// direction −1. The zoom factor is raised to 0.7 to make each step smaller.
				dScaleFactor = m_scaleProduct.X * m_scaleProduct.Y;

				#region 2D-charts
				if (m_chartType == ActiveView.ViewXY)
				{
					// XY zoom needs two contacts; ZoomViewXY may also switch pan off through the
					// ref flag.
					if (1 < iCountOfManipulators)
					{
						ZoomViewXY(ref bUpdatingViewOrViewRectangleInThisMethod,
							dDistanceBetweenFingersThisEvent, ref bPanEnable);
					}
				}
				#endregion
				#region 3D-charts
				else if (m_chartType == ActiveView.View3D)
				{
					m_view3D.Zoom(Math.Pow(m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7), (dScaleFactor < 1) ? -1 : 1);
				}
				else if (m_chartType == ActiveView.ViewPie3D)
				{
					m_viewPie3D.Zoom(Math.Pow(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7), (dScaleFactor < 1) ? -1 : 1);
				}

				#endregion

				else if (m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
				{
					// Polar and Smith share the ViewRoundBase zoom logic.
					ViewRoundBase viewRound = (m_chartType == ActiveView.ViewPolar) ? (ViewRoundBase)this.m_viewPolar : m_viewSmith;
					float fZoomValue = float.NaN;
					PointInt pnZoomCenter = new PointInt(0, 0);

					if (1 < iCountOfManipulators)
					{
						m_aLastZoomPoints[0] = m_aCurrentPoints[0];
						m_aLastZoomPoints[1] = m_aCurrentPoints[1];

						// The first two-finger event stores a baseline finger distance and the
						// current zoom scale; later events scale from that baseline.
						if (m_bFirstZoomOnManipulationViewRound)
						{
							m_bFirstZoomOnManipulationViewRound = false;

							m_fFirstZoomOnManipulationViewRoundDistance = (float)Math.Sqrt(m_aLastZoomPoints[0].DistanceSquareTo(m_aLastZoomPoints[1].ToRenderingType()));
							m_fFirstZoomOnManipulationViewRoundScale = (float)viewRound.m_dZoomScale;
						}
						else
						{
							float fDistanceOfManipulators = (float)Math.Sqrt(m_aLastZoomPoints[0].DistanceSquareTo(m_aLastZoomPoints[1].ToRenderingType()));
							// Changes of 2 px or less are ignored. Baseline 100 px at scale 1.5
							// with a current distance of 120 px gives 120/100 × 1.5 = 1.8,
							// centered at the fingers' midpoint.
							if (2 < Math.Abs(fDistanceOfManipulators - m_fFirstZoomOnManipulationViewRoundDistance))
							{
								pnZoomCenter = new PointInt((int)((m_aCurrentPoints[0].X + m_aCurrentPoints[1].X) / 2),
									(int)((m_aCurrentPoints[0].Y + m_aCurrentPoints[1].Y) / 2));
								fZoomValue = (float)((float)fDistanceOfManipulators / m_fFirstZoomOnManipulationViewRoundDistance * m_fFirstZoomOnManipulationViewRoundScale);
							}
						}
					}
					// The zoom is applied only when a value was computed, and the view's zoom/pan
					// state is then set to Idle.
					if (!float.IsNaN(fZoomValue) && viewRound != null)
					{
						viewRound.UpdateZoomFactor(pnZoomCenter, fZoomValue);
						viewRound.ZoomPanState = ZoomPanState2D.Idle;
					}
				}

				// Any zoom-enabled path marks an update, even if no view was changed.
				bUpdatingViewOrViewRectangleInThisMethod = true;
			}

			if (bPanEnable)
			{
				if (fTransX != 0 || fTransY != 0)
				{
					#region 2D-Chart Pan
					if (m_chartType == ActiveView.ViewXY)
					{
						PanOnViewXY(iCountOfManipulators, ref bUpdatingViewOrViewRectangleInThisMethod, fTransX, fTransY);
					}
					#endregion

					#region 3D-Chart Pan
					else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
					{
						PointInt pnPanCenter;
						bool bPan = true;
						// Collects the manipulators; the pan center is the mean of their touch
						// points, and fewer than two points turns the pan flag off. With none,
						// ManipulationOrigin is used instead.
						IEnumerator<IManipulator> manipulatorEnumerator = e.Manipulators.GetEnumerator();
						List<IManipulator> listOfManipulators = new List<IManipulator>(2);
						manipulatorEnumerator.Reset();
						while (manipulatorEnumerator.MoveNext())
						{
							listOfManipulators.Add(manipulatorEnumerator.Current);
						}
						if (0 < listOfManipulators.Count)
						{
							double dPointSumX = 0, dPointSumY = 0, dNumberOfPoints = 0;
							foreach (TouchDevice manipulator in listOfManipulators)
							{
								TouchPoint manipPoint = manipulator.GetTouchPoint(this);
								PointDouble apoint = GetActualPoint(manipPoint);
								dPointSumX += apoint.X;
								dPointSumY += apoint.Y;
								dNumberOfPoints++;
							}

							pnPanCenter = new PointInt((int)(dPointSumX / dNumberOfPoints), (int)(dPointSumY / dNumberOfPoints));
							if (dNumberOfPoints < 2)
								bPan = false;
						}
						else
						{
							pnPanCenter = new PointInt((int)e.ManipulationOrigin.X, (int)e.ManipulationOrigin.Y);
						}
						PanOnView3D(ref bUpdatingViewOrViewRectangleInThisMethod, pnPanCenter, bPan);
					}
					#endregion

					#region ViewRound and subtypes Pan
					else
					{
						// Round views pan by the collected translation sum, which the reset below
						// leaves untouched for polar and Smith views.
						PanViewRoundBase(ref bUpdatingViewOrViewRectangleInThisMethod, (float)m_translationSum.X,
							(float)m_translationSum.Y);
					}
					#endregion
					
				}
			}

			// After an update: notify, restore the counter, reset scale, redraw, and restart the
			// throttle stopwatch.
			if (bUpdatingViewOrViewRectangleInThisMethod)
			{
				ChildPropertyChanged(this, this, iEventId, "");

				lock (m_renderingStateLock)
				{
					m_iBeginEndUpdateCount = iEntryBeginEndUpdateCount;
				}

				//reset scale and translation variables
				m_scaleProduct.X = 1;
				m_scaleProduct.Y = 1;

				//Reset translation variables before next manipulation.
				if (m_chartType != ActiveView.ViewPolar && m_chartType != ActiveView.ViewSmith)
				{
					m_translationSum.X = 0;
					m_translationSum.Y = 0;
				}

				InvalidateVisual();

				m_stopWatchUpdateManipulationDeltaInterval.Restart();
			}
			
			base.OnManipulationDelta(e);
		}
		#endregion

		#region Window proc hook related methods
		/// <summary>
		/// Needs a non-zero Handle; if it is zero, nothing is hooked and a later call can try
		/// again.
		/// </summary>
		private void InitializeWndProcHook()
		{
			if (m_hWndSource == null)
			{
				//if in case m_hWndSource is null on first call then override it
				if (Handle != System.IntPtr.Zero)
				{
					m_hWndSource = System.Windows.Interop.HwndSource.FromHwnd(Handle);
				}
				else
				{
					m_hWndSource = null;
					return;
				}
			}

			// The stored delegate shows that the hook is installed, so repeated calls add it only
			// once.
			if (m_hookToWndProc != null)
				return;

			//WndProc related
			m_hookToWndProc = WndProc;
			m_hWndSource.AddHook(m_hookToWndProc);
		}

		/// <summary>
		/// A DPI change is passed to its handler; a display change marks the device for re-creation
		/// and asks for a WPF render. Zero is returned in every case.
		/// </summary>
		private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_DPICHANGED)
			{
				HandleWMDPIChangedEvent(hWnd, wParam, lParam, ref handled);
			}
			else if (msg == WM_DISPLAYCHANGE)
			{
				m_bDeviceCreatePending = true;
				RequestRenderingWpf();
			}

			return System.IntPtr.Zero;
		}
		#endregion
		#region Capture and save image methods
		/// <summary>
		/// Capture a snapshot into image presentation.
		/// </summary>
		/// <param name="aaOptions">BitmapAntialiasOptions Anti-Aliasing options for image capture</param>
		/// <returns>BitmapFrame contains the snapshot of the scene rendered by the control</returns>
		public BitmapFrame CaptureToBitmap(BitmapAntialiasOptions aaOptions = null)
		{
			// Returns null when there is no rendering device.
			if (this.m_rd != null)
			{
				IBitmapData bitmapDataWpf = null;
				BitmapAntialiasOptions newSemanticvalidbitmapoptions = null;
				// Copies the three option values into a new object; null options stay null.
				if (aaOptions != null)
				{
					newSemanticvalidbitmapoptions = new BitmapAntialiasOptions();
					newSemanticvalidbitmapoptions.ActualPixelWeight = aaOptions.ActualPixelWeight;
					newSemanticvalidbitmapoptions.BlurRadius = aaOptions.BlurRadius;
					newSemanticvalidbitmapoptions.ResolutionDivider = aaOptions.ResolutionDivider;
				}

				// grab the data from engine
				bitmapDataWpf = this.m_rd.CaptureToBitmap(newSemanticvalidbitmapoptions);

				// Since CaptureToBitmap returns interface typed IBitmapData, we
				// need extra handling to create the BitmapFrame
				return BitmapFrame.Create(new BitmapDataWpf(bitmapDataWpf).GetImage(bitmapDataWpf));
			}

			return null;
		}

		/// <summary>
		/// The file name gives the target format; unrecognized formats fall back to BMP, and
		/// Emf/Wmf use WmpBitmapEncoder.
		/// </summary>
		private bool CaptureToFile(string fileName, BitmapAntialiasOptions bao)
		{
			BitmapFrame bitmapFrame = this.CaptureToBitmap(bao);
			TargetImageFormat tif = GetTargetImageFormat(fileName);

			BitmapEncoder encoder = null;
			switch (tif)
			{
				case TargetImageFormat.Gif:
					encoder = new GifBitmapEncoder();
					break;
				case TargetImageFormat.Bmp:
					encoder = new BmpBitmapEncoder();
					break;
				case TargetImageFormat.Jpg:
					encoder = new JpegBitmapEncoder();
					break;
				case TargetImageFormat.Png:
					encoder = new PngBitmapEncoder();
					break;
				case TargetImageFormat.Tif:
					encoder = new TiffBitmapEncoder();
					break;
				case TargetImageFormat.Emf:
				case TargetImageFormat.Wmf:
					encoder = new WmpBitmapEncoder();
					break;
				default:
					encoder = new BmpBitmapEncoder();
					break;
			}

			encoder.Frames.Add(bitmapFrame);

			// FileMode.Create overwrites any existing file; errors from opening or encoding are
			// passed on, and true is returned only after saving finishes.
			using (FileStream outputStream = new FileStream(fileName, FileMode.Create))
			{
				encoder.Save(outputStream);
			}

			return true;
		}

		#endregion
	}
}
