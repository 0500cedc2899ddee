/*
 * Manages the chart control's rendering engine and the work around it: printing, text measuring,
 * periodic object-tree polling and theme access. CreateRenderDevice gets an ordered list of
 * engine/anti-aliasing attempts from GetSequence, tries each in turn and keeps the first engine
 * that initializes in m_rd. It records every attempt in v_initResults and raises
 * RendererStateChanged when the outcome changes. The timer handlers poll child objects for changes
 * and request a full repaint, and they retry engine creation when the engine is slow. Printing and
 * measuring go through HasRenderDevice first, so they do nothing when no engine exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Axes;
using GDI = System.Drawing;
using ElvaRo.WinForms.Charting.Dll;
using System.Drawing.Printing;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Markers;
using System.Collections;
using System.Threading;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.ErrorReporting;
using ElvaRo.WinForms.Charting.Geo;
using ElvaRo.WinForms.Charting.Maps;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using RectangleF = System.Drawing.RectangleF;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region -- Private methods --------------------------------------------------------

		/// <summary>
		/// Re-binds every scroll bar to the current render device; each list is checked for null
		/// first because the scroll bar lists may not exist yet.
		/// </summary>
		private void UpdateComponents()
		{
			// Horisontaalista Scrollibaria
			if (m_listHorizontalScrollBars != null)
			{
				foreach (HorizontalScrollBar hsb in m_listHorizontalScrollBars)
				{
					hsb.SetRenderDevice();
				}
			}

			// Pystysuuntainen Scrollibaria
			if (m_listVerticalScrollBars != null)
			{
				foreach (VerticalScrollBar vsb in m_listVerticalScrollBars)
				{
					vsb.SetRenderDevice();
				}
			}
		}

		/// <summary>
		/// Initializes each background fill that exists; a null fill is skipped rather than created
		/// here.
		/// </summary>
		private void InitComponents()
		{
			// Tausta
			if (m_fillBackground != null)
				m_fillBackground.InitFill();
			if (m_topRight != null)
				m_topRight.InitFill();
			if (m_bottomLeft != null)
				m_bottomLeft.InitFill();
			if (m_bottomRight != null)
				m_bottomRight.InitFill();
		}

		/// <summary>
		/// Builds the ordered list of engine/anti-aliasing combinations that CreateRenderDevice
		/// tries; earlier entries are preferred. Every case falls through to None, which returns
		/// the list, so a value outside the enum throws ArgumentException.
		/// </summary>
		private static List<DeviceCreationChecklist> GetSequence(RendererDeviceType renderType)
		{
			// When this is true, every anti-aliased entry is left out, so HardwareOnlyD9 and
			// HardwareOnlyD11 produce an empty list and no engine is tried.
			bool ignoreAAvailability = IgnoreAntiAliasingAvailability();

			List<DeviceCreationChecklist> ret = new List<DeviceCreationChecklist>();
			switch (renderType)
			{
				// Example with anti-aliasing allowed: DX9+AA, DX11+AA, DX11 without AA, DX9
				// without AA. The two non-AA entries keep the same order as in the D11 cases.
				case RendererDeviceType.AutoPreferD9:
					if (!ignoreAAvailability)
					{
						ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX9, antiAliasing = true });
						ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX11, antiAliasing = true });
					}
					ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX11, antiAliasing = false });
					ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX9, antiAliasing = false });
					goto case RendererDeviceType.None;

				// Auto is treated exactly like AutoPreferD11, so DX11 is tried first at each
				// anti-aliasing level.
				case RendererDeviceType.Auto:
				case RendererDeviceType.AutoPreferD11:
					if (!ignoreAAvailability)
					{
						ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX11, antiAliasing = true });
						ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX9, antiAliasing = true });
					}
					ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX11, antiAliasing = false });
					ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX9, antiAliasing = false });
					goto case RendererDeviceType.None;

				case RendererDeviceType.HardwareOnlyD11:
					if (!ignoreAAvailability)
						ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX11, antiAliasing = true });
					goto case RendererDeviceType.None;

				case RendererDeviceType.HardwareOnlyD9:
					if (!ignoreAAvailability)
						ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX9, antiAliasing = true });
					goto case RendererDeviceType.None;

				// Software-only modes add a single non-anti-aliased entry and do not depend on the
				// anti-aliasing check.
				case RendererDeviceType.SoftwareOnlyD9:
					ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX9, antiAliasing = false });
					goto case RendererDeviceType.None;

				case RendererDeviceType.SoftwareOnlyD11:
					ret.Add(new DeviceCreationChecklist() { engineType = RenderingEngineType.DirectX11, antiAliasing = false });
					goto case RendererDeviceType.None;

				// None returns an empty list, so CreateRenderDevice makes no attempt and later
				// skips the failure reporting for this mode.
				case RendererDeviceType.None:
					return ret;
				default:
					throw new ArgumentException("Unknown RendererDeviceType.");
			}
		}

		private int GetThreadID()
		{
			return Thread.CurrentThread.ManagedThreadId;
		}

		/// <summary>
		/// Tears down any existing engine and creates a new one. It tries each entry from
		/// GetSequence and keeps the first whose Init succeeds, then wires up scene-change
		/// notifications and informs listeners. The early returns for app closing, a running
		/// screensaver or a failed creation skip the final update of m_bRenderDeviceNeedsRecreate
		/// and CheckFont. When creation fails, the flag keeps its old value.
		/// </summary>
		internal void CreateRenderDevice()
		{
			// Without render options there is no device type to choose from, so nothing is created
			// or disposed.
			if (m_renderOptions == null)
				return;

			// The slow-engine timer is stopped so it cannot start another recreation while this
			// one is running.
			if (slowEngineTimer != null)
			{
				slowEngineTimer.Stop();
			}

			renderDeviceInvalidCounter = 0;
			m_bFullUpdate = true;

			try
			{
				if (m_fillBackground != null && m_fillBackground.m_bitmapFill != null)
				{
					m_fillBackground.m_bitmapFill.RecreateAtNextUpdate();
				}
				// The old engine is disposed before the new one is created; m_rd is expected to be
				// null afterwards, so the m_rd checks below reflect only this attempt.
				DisposeRenderingEngine(true);

				// If application is being closed, end this function.
				// This is to prevent acquiring of critical lock and creating render device in the closing process.
				lock (m_objRenderDeviceLock)
				{
					// The check runs under m_objRenderDeviceLock, so it cannot interleave with
					// code that changes m_AppClosing while holding that lock.
					if (m_AppClosing == AppClosing.Closing)
					{
						EndDeviceCreation();
						return;
					}
				}

				v_initResults = new List<EngineInitResult>();

				RendererDeviceType renderDeviceOption = m_renderOptions.m_deviceType;
				// The engine type from before this call is compared later to decide whether
				// RendererStateChanged must fire.
				RendererDeviceType previousRenderDeviceOption = v_lastRenderingEngineUsed;

				List<DeviceCreationChecklist> sequence = GetSequence(renderDeviceOption);
				isSoftwareRendering = false;
				CheckFont();
				CheckQLAASupport();

				int state = 0;
				// Asks Windows whether a screensaver is running. A nonzero result means the query
				// itself succeeded, and only then is a nonzero state trusted to skip device
				// creation.
				uint success = SystemParametersInfo(SPI_GETSCREENSAVERRUNNING, 0, ref state, 0);
				if (success != 0 && state != 0)
				{
					PostError(MessageSeverity.Warning, MessageType.RenderDeviceIsLost, null, "When the screensaver is running, the renderer is not loaded (Windows Vista and later).");
					EndDeviceCreation();
					return;
				}

				bool b = false;

				foreach (DeviceCreationChecklist strategy in sequence)
				{
					// A NotSupportedException from the factory is not caught by the inner try; it
					// reaches the outer catch and ends the whole sequence.
					IRenderingEngine RD = CreateRenderDevice(strategy.engineType);

					List<Exception> exceptions = new List<Exception>();
					List<EngineWarning> warnings = new List<EngineWarning>();

					try
					{
						EngineCreateParams initParameters = GetEngineInitParams();
						// The anti-aliasing flag of the checklist entry selects the device type:
						// true requests a hardware device, false a software device.
						initParameters.deviceType = strategy.antiAliasing ? RenderDeviceType.HardWare : RenderDeviceType.Software;
						b = RD.Init(this, initParameters);
						// The line AA level is read even when Init returned false, because this
						// call sits inside the same try block.
						m_renderOptions.SetLineAA(RD.GetMaxAALevelFromSurface());

						if (b)
						{
							if (RD.IsQLAASupported)
							{
								// QLAA is switched on only if the engine supports it and the
								// setting for the current view type asks for it; the 2D setting
								// applies to View2D, the 3D setting to everything else.
								bool qlaaIsActive = (m_currentView is Views.View2D) ? m_renderOptions.m_LineAAType2D == LineAntiAliasingType.QLAA : m_renderOptions.m_LineAAType3D == LineAntiAliasingType.QLAA;
								RD.QLAA = qlaaIsActive;
							}
						}
					}
					catch (Exception e)
					{
						exceptions.Add(e);
						b = false;
					}

					if (RD != null)
					{
						// Errors and warnings the engine gathered internally are merged with any
						// exception thrown from Init, so each EngineInitResult carries the
						// complete diagnostics for its attempt.
						exceptions.AddRange(RD.GetCreationExceptions());

						IEnumerable<EngineWarning> warningsResult = RenderHelper.ToEngineWarnings(RD.GetCreationWarnings());
						warnings.AddRange(warningsResult);
					}

					v_initResults.Add(new EngineInitResult(strategy.GetEngineType(), b, exceptions, warnings));
					// The first successful entry wins and the loop stops. A failed engine is
					// disposed at once so its resources are released before the next entry is
					// tried.
					if (b)
					{
						v_lastRenderingEngineUsed = strategy.GetEngineType();
						v_iVisibleAntiAliasLevel = strategy.AntiAliasLevel;
						m_ActiveRenderingEngine = EngineState.EngineActive;
						v_iMaxAntiAliasLevel = RD.GetMaxAALevel();
						m_rd = RD;
						break;
					}
					else
					{
						if (RD != null)
						{
							RD.Dispose();
						}
						RD = null;
					}
				}

				sequence.Clear();
				sequence = null;

				bool deviceCreationFailure = false;

				// Runs only when every attempt failed and the mode was not None. The loops then
				// decide whether to add an out-of-video-memory message on top of the generic
				// failure.
				if (m_rd == null && renderDeviceOption != RendererDeviceType.None)
				{
					bool allocFailure = true;
					// Each exception's InnerException chain is searched for an engine
					// memory-allocation error or a SharpDX OutOfMemory result. The first chain
					// without one sets allocFailure to true and stops both loops. The memory
					// message is posted only when at least one exception exists and every chain
					// examined contains such an error. With no exceptions at all, allocFailure
					// stays true and only the generic message is posted.
					foreach (EngineInitResult result in v_initResults)
					{
						foreach (Exception allocFailureException in result.Exceptions)
						{
							Exception ex = allocFailureException;
							allocFailure = false;
							while (true)
							{
								if (ex is EngineGenericException && (ex as EngineGenericException).EngineMessageType == EngineMessageType.MemoryAllocationError ||
									ex is SharpDX.SharpDXException && (ex as SharpDX.SharpDXException).ResultCode == SharpDX.Result.OutOfMemory)
								{
									allocFailure = false;
									break;
								}
								if (ex.InnerException != null)
								{
									ex = ex.InnerException;
									continue;
								}
								else
								{
									allocFailure = true;
									break;
								}
							}
							if (allocFailure)
							{
								break;
							}
						}
						if (allocFailure)
						{
							break;
						}
					}

					PostError(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, null,
						"Failed to create any of the rendering devices. ");

					if (!allocFailure)
					{
						PostError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, null,
							"System is out of video memory. Close unused chart controls in the application or consider upgrading " +
							"to another video card with more memory. Also make sure that you installed latest DirectX drivers.");
					}

					v_iVisibleAntiAliasLevel = -1;
					failedToInitGraphicsDeviceCounter++;

					deviceCreationFailure = true;
				}

				// Any errors queued for delayed delivery are flushed now, so the failure messages
				// above are reported right away.
				PumpTimedErrors(null);

				if (m_rd != null)
				{
					// The control subscribes to the new engine's scene-change event only after
					// creation succeeds, and objects are pushed to the new device before it
					// renders.
					m_rd.HasSceneChanged += new RenderingEngineBase.SceneChangedEventHandler(this.OnSceneChanged);
					m_rd.UpdateObjectsToRendererDevice();
					m_ActiveRenderingEngine = EngineState.EngineActive;
				}
				else
				{
					// Failed to create renderer device.
					v_iVisibleAntiAliasLevel = 0;
					v_lastRenderingEngineUsed = RendererDeviceType.None;
				}

				// The event fires whenever an engine was created, or when the engine type changed
				// from the previous call. Two failures in a row leave both values at None, so the
				// second failure raises no event.
				if (m_rd != null || v_lastRenderingEngineUsed != previousRenderDeviceOption)
				{
					// Send state change event
					if (RendererStateChanged != null)
					{
						// Get rendering device infos for event's parameter
						RenderDeviceInfo renderDeviceInfo = GetRenderDeviceInfo();

						// Send event
						RendererStateChanged(v_lastRenderingEngineUsed, renderDeviceInfo, this, DateTime.Now);
					}

					// Update device-dependent components
					UpdateDeviceDependentComponents();
				}

				// Clears the 2D view's record of a GDI render, so the next 2D paint is not treated
				// as coming after a GDI render.
				if (this.m_currentView is Views.View2D)
				{
					((Views.View2D)m_currentView).m_bLastRenderGDI = false;
				}

				if (deviceCreationFailure)
				{
					EndDeviceCreation();
					return;
				}
				// m_iWorkingOnCreateRendererDevice is the same counter UpdateTimer_Tick raises to
				// hold off drawing, so drawing is blocked while ApplyRenderWaitTime runs. The
				// value 1.0 is the default set in InitLocals and skips this step.
				if (forceWPFRenderWaitTime != 1.0f)
				{
					lock (m_objRenderDeviceLock)
					{
						m_iWorkingOnCreateRendererDevice++;
					}
					ApplyRenderWaitTime();
					lock (m_objRenderDeviceLock)
					{
						m_iWorkingOnCreateRendererDevice--;
					}
				}

				failedToInitGraphicsDeviceCounter = 0;
			}
			catch (Exception ex)
			{
				// Any unexpected exception leaves no engine; the partly built one is disposed and
				// the failure is counted just like a failed sequence.
				DisposeRenderingEngine(true);
				PostError(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, "Failed to create any of the rendering devices. ", "", false, ex);

				GetLastEngineInitResults();

				failedToInitGraphicsDeviceCounter++;

				EndDeviceCreation();
			}

			// Set on the normal path and after the outer catch: a missing engine marks the device
			// for recreation later.
			m_bRenderDeviceNeedsRecreate = (m_rd == null);
			CheckFont();
		}

		/// <summary>
		/// Creates an engine object for the requested type without initializing it; Init is called
		/// by the caller. Only DirectX9 and DirectX11 are supported, and any other type throws. The
		/// DX11 path runs a font conflict check before construction.
		/// </summary>
		private IRenderingEngine CreateRenderDevice(RenderingEngineType target)
		{
			if (target == RenderingEngineType.DirectX9)
				return new RenderEngineDX9(this);
			else if (target == RenderingEngineType.DirectX11)
			{
				HighqualityFontConflictCheck();
				return new RenderEngineDX11();
			}
			else
				throw new NotSupportedException();
		}

		/// <summary>
		/// Ask renderer device information.
		/// </summary>
		/// <returns>Stucture filled with information of renderer device</returns>
		public RenderDeviceInfo GetRenderDeviceInfo()
		{
			// Querying information can itself trigger device creation when no engine exists.
			if (m_rd == null)
				CreateRenderDevice();

			RenderDeviceInfo retVal = new RenderDeviceInfo();
			// Engine statistics are read only while the engine is active or busy; otherwise the
			// struct keeps default values and gets only the common fields below.
			if (m_rd != null)
			{
				if (m_ActiveRenderingEngine == EngineState.EngineActive ||
						m_ActiveRenderingEngine == EngineState.EngineBusy)
					retVal = GetRenderDeviceInfo_DirectX9();
			}
			// These fields are always filled in, even without an engine, so callers always get the
			// engine type, its names and the DPI values.
			retVal.MaxAntiAliasLevel = v_iMaxAntiAliasLevel;
			retVal.RendererDeviceType = v_lastRenderingEngineUsed;
			retVal.EngineName = ExtensionsClass.ToLongString(retVal.RendererDeviceType);
			retVal.EngineNameShort = ExtensionsClass.ToShortString(retVal.RendererDeviceType);

			retVal.DpiAware = m_processDpiAware;

			retVal.DpiXFactor = DpiHelper.DpiXFactor;
			retVal.DpiYFactor = DpiHelper.DpiYFactor;
			retVal.DpiX = (int)DpiHelper.DpiValue.X;
			retVal.DpiY = (int)DpiHelper.DpiValue.Y;

			return retVal;
		}

		/// <summary>
		/// Copies the engine's statistics into the public info struct one field at a time,
		/// converting the feature level to DXFeatureLevel by a cast. It requires m_rd to be
		/// non-null.
		/// </summary>
		private RenderDeviceInfo GetRenderDeviceInfo_DirectX9()
		{
			Statistics sts = m_rd.EngineGetStatistics();

			return new RenderDeviceInfo()
			{
				AntiAliasingSupported = sts.antiAliasingSupported,
				Created = sts.created,
				Description = sts.description,
				FastVertexFormat = sts.fastVertexFormat,
				HardwareVertexProcessing = sts.hardwareVertexProcessing,
				IndexBufferMaxSize = sts.indexBufferMaxSize,
				IndexBuffers32Bit = sts.indexBuffers32Bit,
				PureDevice = sts.pureDevice,
				ShaderModel3 = sts.shaderModel3,
				TextureMaxHeight = sts.textureMaxHeight,
				TextureMaxWidth = sts.textureMaxWidth,
				TexturesSizesNonPowerOf2 = sts.texturesSizesNonPowerOf2,
				VendorID = sts.vendorID,
				RenderDeviceFeatureLevel = (DXFeatureLevel)sts.RenderDeviceFeatureLevel,
				D2Dv11Supported = sts.D2Dv11Supported,
				D3DImageUsed = sts.D3DImageUsed,
				Memory = sts.Memory,
				AllGPUs = sts.AllGpus,
				ActiveObjects = sts.ActiveObjects
			};
		}

		/// <summary>
		/// This OnDeserialized method is called after serialization event resumes
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// Fields that are not serialized are restored to their defaults after deserialization.
			this.InitLocals();
		}

		/// <summary>
		/// Resets runtime-only state to the defaults the control needs before its first render:
		/// update flags are set, collections are emptied and counters start at 1. Several positions
		/// and identifiers start at -1 as sentinel values.
		/// </summary>
		private void InitLocals()
		{
			m_bFullUpdate = true;
			m_bUpdateLinks = true;

			BLINK_GRADIENT_START = RenderHelper.SD2XFColor(DefaultColors.BlinkGradientStart);
			BLINK_GRADIENT_END1 = ColorRD.FromArgb(SWP_HIDEWINDOW, ColorRD.White);
			BLINK_GRADIENT_END2 = ColorRD.FromArgb(SWP_HIDEWINDOW, ColorRD.White);
			BLINK_GRADIENT_END3 = ColorRD.FromArgb(SWP_HIDEWINDOW, ColorRD.White);
			BLINK_GRADIENT_END4 = ColorRD.FromArgb(SWP_HIDEWINDOW, ColorRD.White);
			BLINK_GRADIENT_END5 = ColorRD.FromArgb(SWP_HIDEWINDOW, ColorRD.White);

			setThemeOption = ThemeOption.Default;

			m_topRight = new Fill(null);
			m_bottomRight = new Fill(null);

			v_iGraphicsDeviceLagCounter = 1;
			v_iGraphicsDevicePenalty = 1;
			v_iGraphicsDeviceUpCounter = 1;
			v_iGraphicsDeviceDownCounter = 1;

			m_iNewQuatCamEnd = -1;
			m_iNewQuatCamStart = -1;
			m_iRepaintInterval = 1;

			m_qQueue = new Queue<RepaintRequest>();
			m_hContainer = IntPtr.Zero;

			m_random = new Random();
			m_strTimeredErrorMessage_new = "";
			m_iTimeredErrorId = -1;

			this.m_objSyncRoot = new object();

			m_sErrorDescription = "";
			BLINK_GRADIENT_DEFAULT_COLOR = ColorRD.FromArgb(200, 247, 194, 0);
			m_strProductCode = "";
			m_ActiveRenderingEngine = EngineState.NotActive;
			m_BackColor = ColorRD.FromArgb(0);
			v_ptfChartOffetInPoints = new PointFloat(1.0f, 1.0f);
			forceWPFRenderWaitTime = 1.0f;
			v_fFontSizeMultiplier = 1.0f;
			m_bFirstRender = true;
			m_CurrentTimestamp = 1.0f;
			m_bRenderingAllowed = true;
			v_iVisibleAntiAliasLevel = -1;
			v_lastRenderingEngineUsed = RendererDeviceType.None;
			// NaN never compares equal to anything, so the first scale comparison always counts as
			// a change.
			m_fPreviousScale = Single.NaN;
			v_ptEllipseCameraLocation = TwoAxisCamera.DefaultEllipse;
			m_xMouseLocation = -1.0f;
			m_yMouseLocation = -1.0f;
			m_xDataMouseLocation = -1.0f;
			m_yDataMouseLocation = -1.0f;
			v_initResults = new List<EngineInitResult>(0);
			m_sMouseHitTargetIdentification = -1;
			m_lineMouseHit = new PointFloat[2];
			m_lineAxisUp = new PointFloat[2];
			m_lineAxisRight = new PointFloat[2];
			// The square root of 2 (about 1.414) is the length of a unit square's diagonal.
			m_distanceBetweenLinesMax = Math.Sqrt(2.0);
			m_bContextMenuPropertyGridEnabled = true;
			timer_intervalsPerSecond = new Stopwatch();
			m_bVolumeCharsIsDirty = true;
			m_bResourcesChanged = true;
			immediatewatch = new Stopwatch();
			m_renderTargetImage = TargetImageFormat.Bmp;
			m_clipboardImage = ClipboardImageFormat.Bmp;
			contextMenuTitle = new AnnotationXY();
			m_objectTreeLockObj = new SpinLock();
			m_valueAxesHaveInverted = true;
			textFlags = new List<TextFlag>();
			textBoundingBoxes = new List<RectangleRD>();
			textAngles = new List<double>();
			textShadows = new List<TextShadow>();
			textPriorities = new List<int>();
			axisShapes = new List<AxisShape>();
			mapItemTitles = new List<MapItemTitle>();
			dataAnnotations = new List<AnnotationXY>();
			dataBoundingBoxes = new List<RectangleRD>();
			targetHitBoundingBoxes = new List<RectangleRD>();
			guiShapes = new List<AnnotationXY>();
			legends = new List<TextFlag>();
			dataBoundingBoxesOnTop = new List<AnnotationXY>();
			stockScreenCoords = new List<TextFlag>();
			axisXs = new List<Axes.AxisX>();
			axisXOffsets = new List<float>();
			axisXPositions = new List<Alignment>();
			axisXTitleAlignmentsVertical = new List<XAxisTitleAlignmentVertical>();
			axisXTitleAlignmentsVertical_2 = new List<XAxisTitleAlignmentVertical>();
			axisXHorizontalOffsetAlignments = new List<AlignmentVertical>();
			axisXAxisSignHorizontalAlignments = new List<Alignment>();
			axisXAxisSignVerticalAlignments = new List<Alignment>();
			lineDrawingDone = true;
			axisYs = new List<Axes.AxisY>();
			axisYOffsets = new List<float>();
			axisYsDirty = true;
			axisYTitles = new List<string>();
			temporaryNewPivotXOnWheel = -1.0f;
			temporaryNewPivotYOnWheel = -1.0;
			temporaryNewPivotZOnWheel = -1.0;
		}



		/// <summary>
		/// Keeps the XY view's automatic Y fit consistent with its animation: a running fit
		/// animation is stopped when the fit is disabled, and the fit is re-enabled through its
		/// Enabled setter when it is enabled but not animating. Other chart types and missing
		/// sub-objects are skipped.
		/// </summary>
		private void CheckRectangleConsistency()
		{
			if (m_chartType == ActiveView.ViewXY)
				if (m_viewXY != null)
                {
					if (m_viewXY.m_zoomPanOptions != null)
						if (m_viewXY.m_zoomPanOptions.m_autoYFit != null)
						{
							bool enabled = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
							bool isAnimating = ChartTools.CalcIsRunning(m_viewXY.m_zoomPanOptions.m_autoYFit.m_tweenYFit);
							if (!enabled && isAnimating)
							{
								m_viewXY.m_zoomPanOptions.m_autoYFit.m_tweenYFit.Stop();
							}
							else if (!isAnimating && enabled)
							{
								m_viewXY.m_zoomPanOptions.m_autoYFit.Enabled = true;
							}
						}
				}
		}

		/// <summary>
		/// Enable or disable the use of internal ObjectTreeTimer.
		/// </summary>
		public void EnableObjectTreeTimer(bool enable)
		{
			// Does nothing when the timer has not been created.
			if (this.m_tObjectTreeTimer != null)
			{
				if (enable)
				{

					this.m_tObjectTreeTimer.Start();
				}
				else
				{
					this.m_tObjectTreeTimer.Stop();
				}
			}
		}

		/// <summary>
		/// Polls the background, title, active view, render options and scroll bars for pending
		/// changes and ORs their results together. If anything changed, it requests one full update
		/// at the end. Only the view that matches m_chartType is polled, so changes in inactive
		/// views wait until that view becomes active.
		/// </summary>
		private void UpdateTimer_Tick(object sender, EventArgs e)
		{
			bool doFullUpdate = false;

			if (this.m_fillBackground != null)
				doFullUpdate |= this.m_fillBackground.UpdateObjectTree(this);

			bool title;
			if (this.m_title != null)
			{
				title = m_title.UpdateObjectTree(this);
				doFullUpdate |= title;
				// A changed title is also marked separately so its layout is rebuilt.
				if (title)
					MarkTitleForUpdate();
			}

			if (this.m_chartType == ActiveView.ViewPie3D && this.m_viewPie3D != null)
				doFullUpdate |= this.m_viewPie3D.UpdateObjectTree(this);

			if (this.m_chartType == ActiveView.View3D && m_view3D != null)
			{
				doFullUpdate |= this.m_view3D.UpdateObjectTree(this);
				doFullUpdate |= this.m_view3D.UpdateObjectTree2();
			}

			if (this.m_chartType == ActiveView.ViewPolar && this.m_viewPolar != null)
			{
				doFullUpdate |= this.m_viewPolar.UpdateObjectTree(this);
				doFullUpdate |= this.m_viewPolar.UpdateObjectTreeAnimations();
			}

			if (this.m_chartType == ActiveView.ViewSmith && this.m_viewSmith != null)
			{
				doFullUpdate |= this.m_viewSmith.UpdateObjectTree(this);
				doFullUpdate |= this.m_viewSmith.UpdateObjectTreeAnimations();
			}

			if (this.m_chartType == ActiveView.ViewXY && this.m_viewXY != null)
				doFullUpdate |= this.m_viewXY.UpdateObjectTree(this);

			// The counter is raised before UpdateObjectTree and lowered after it, both under
			// m_objRenderDeviceLock, so drawing stays blocked while render options change.
			lock (m_objRenderDeviceLock)
			{
				// Prevents drawing while UpdateTimer_Tick updates.
				m_iWorkingOnCreateRendererDevice++;
			}
			if (m_renderOptions != null)
				doFullUpdate |= m_renderOptions.UpdateObjectTree(this);

			lock (m_objRenderDeviceLock)
			{
				// Lets the render device start rendering after updating has finished.
				m_iWorkingOnCreateRendererDevice--;
			}

			if (m_listHorizontalScrollBars != null)
			{
				// Adding or removing a scroll bar forces a full update even when no individual
				// scroll bar reports a change; the count is stored for the next tick.
				doFullUpdate |= !(m_listHorizontalScrollBars.Count == m_iScrollBarHorizontalCount);
				foreach (HorizontalScrollBar hsb in m_listHorizontalScrollBars)
				{
					if (hsb != null)
						doFullUpdate |= hsb.UpdateObjectTree(this);
				}
				m_iScrollBarHorizontalCount = m_listHorizontalScrollBars.Count;
			}

			if (m_listVerticalScrollBars != null)
			{
				doFullUpdate |= !(m_listVerticalScrollBars.Count == m_iScrollBarVerticalCount);
				foreach (VerticalScrollBar vsb in m_listVerticalScrollBars)
				{
					if (vsb != null)
						doFullUpdate |= vsb.UpdateObjectTree(this);
				}
				m_iScrollBarVerticalCount = m_listVerticalScrollBars.Count;
			}

			if (m_viewXY != null)
			{
				// A change in the number of visible XY series resets the label locator's
				// restrictions and forces a full update, so axis scaling is recalculated.
				int countVisibleSeries2D_new = m_viewXY.CalcVisibleSeriesCount();
				if (m_viewXY.m_iCountVisibleSeries != countVisibleSeries2D_new)
				{
					m_viewXY.m_autoLabelLocator.NoRestrictionsMakeSureScaleCalcWorksTooSoon();
					doFullUpdate = true;
				}
				m_viewXY.m_iCountVisibleSeries = countVisibleSeries2D_new;
			}

			// A queued error is posted once here and the pending state is cleared, so it is not
			// posted again on the next tick.
			if (m_bTimeredErrorPending)
			{
				PostError(MessageSeverity.Warning, MessageType.Unknown, m_OwnerOfTimeredError, m_strTimeredErrorMessage_new, "", m_bThrowTimeredError, null);
				m_OwnerOfTimeredError = null;
				m_strTimeredErrorMessage_new = "";
				m_bTimeredErrorPending = false;
			}

			if (doFullUpdate)
				RequestFullUpdate();
		}

		/// <summary>
		/// Timer handler that delivers a delayed error message; with no owner set there is nothing
		/// to deliver, so the timer stops itself. It clears the owner and message but not
		/// m_bTimeredErrorPending.
		/// </summary>
		private void EnableAPIIntegratedTimer(object sender, EventArgs e)
		{
			// Don't do anything with the timer events if the app is closing
			if (m_bDisposing)
				return;

			if (m_OwnerOfTimeredError == null)
			{
				m_timerForSlowErrorMessageProccess.Stop();
				return;
			}
			PostError(MessageSeverity.Warning, MessageType.Unknown, m_OwnerOfTimeredError, m_strTimeredErrorMessage_new, "", m_bThrowTimeredError, null);
			m_OwnerOfTimeredError = null;
			m_strTimeredErrorMessage_new = "";
		}

		/// <summary>
		/// The retry timer reuses the slow-engine handler; sender and arguments are not used there.
		/// </summary>
		private void slowEngineRetryTimer_Tick(object sender, EventArgs e)
		{
			slowEngineTimer_Tick(null, null);
		}

		/// <summary>
		/// When the engine was judged slow, this stops the timer, flags the device for recreation
		/// and forces a full repaint, which rebuilds the engine. Any exception leaves the control
		/// without an engine and in the CreateFail state.
		/// </summary>
		private void slowEngineTimer_Tick(object sender, EventArgs e)
		{
			// Don't do anything with the timer events if the app is closing
			if (m_bDisposing)
				return;

			try
			{
				if (m_ActiveRenderingEngine == EngineState.SlowEngine ||
					m_ActiveRenderingEngine == EngineState.SlowEngineRecreate)
				{
					slowEngineTimer.Stop();
					m_bRenderDeviceNeedsRecreate = true;
					// Re-create update engine
					FullRepaint();

				}
			}
			catch
			{
				DisposeRenderingEngine(true);
				m_ActiveRenderingEngine = EngineState.CreateFail;
			}
		}

		internal ModifierState lastPropertyWatched()
		{
			return RenderHelper.GetModifierState(ModifierKeys);
		}

		/// <summary>
		/// Guard used before printing and measuring: it returns false when the render options are
		/// missing, the device type is None or no engine exists, and posts a warning with the
		/// current call stack for each case.
		/// </summary>
		private bool HasRenderDevice()
		{
			if (m_renderOptions == null)
			{
				PostError(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "The chart does not yet have a renderer device and failed to initialize its graphics engine. " +
					"The failure is described in the rendering engine diagnostics property GetLastEngineInitResults(). " +
					"Diagnostics may also be visible in the Visual Studio debugging console. " +
					"Because operation cannot proceed, cancelling some operations, including Print() in this call. Call stack: ",
					new StackTrace().ToString(), false, null);
				return false;
			}

			if (m_renderOptions.m_deviceType == RendererDeviceType.None)
			{
				PostError(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Renderer type is set to none/disabled in chart's AutoChartGraphicsDeviceLoadingAndReloading-property. DirectX 9 is not loaded so operation cannot proceed, cancelling some operation, including Print() in this call. Call stack: ",
					new StackTrace().ToString(), false, null);
				return false;
			}

			if (m_rd == null)
			{
				PostError(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "RenderDevice is missing and cannot cannot proceed, cancelling some operation, including Print() in this call. Call stack: ",
					new StackTrace().ToString(), false, null);
				return false;
			}

			return true;
		}

		private bool IsRenderingRunning()
		{
			return ChartTools.CalcIsRunning(m_Storyboard);
		}

		/// <summary>
		/// Falls back to synchronous updates when no render options exist.
		/// </summary>
		private ChartUpdateTypes GetUpdateType()
		{
			if (m_renderOptions == null)
				return ChartUpdateTypes.Sync;

			return m_renderOptions.UpdateType;
		}

		/// <summary>
		/// Show pringint dialog and print chart.
		/// </summary>
		public void PrintPreview()
		{
			if (!HasRenderDevice())
			{
				return;
			}

			PrintPreviewDialogWithHeaderAndFooter dialog =
				new PrintPreviewDialogWithHeaderAndFooter(this, null, null, false, GetUpdateType(), IsRenderingRunning());

			PrintRequest += new PrintRequestHandler(dialog.OnPrintRequest);
			dialog.ShowDialog();
			PrintRequest -= new PrintRequestHandler(dialog.OnPrintRequest);

			dialog.Dispose();
		}

		public void PrintPreview(string header, string footer, bool autoCloseAfterPrint)
		{
			if (!HasRenderDevice())
			{
				return;
			}

			PrintPreviewDialogWithHeaderAndFooter dialog = new PrintPreviewDialogWithHeaderAndFooter(this, header, footer, autoCloseAfterPrint, GetUpdateType(), IsRenderingRunning());

			PrintRequest += new PrintRequestHandler(dialog.OnPrintRequest);
			dialog.ShowDialog();
			PrintRequest -= new PrintRequestHandler(dialog.OnPrintRequest);

			dialog.Dispose();
		}

		/// <summary>
		/// Print chart
		/// </summary>
		public void Print()
		{
			// A Padding of -1 on all sides makes every margin negative, so the overload below
			// leaves the page margins unchanged.
			Print(ImageType.Raster, false, false, false, null, null, true, new Padding(-1));
		}

		/// <summary>
		/// Print with printer settings dialog.
		/// </summary>
		public void PrintWithPageSetup(bool reset, bool print)
		{
			if (!HasRenderDevice())
			{
				return;
			}

			PageSetupDialog pageSetupDialog = new PageSetupDialog();

			if (reset)
				pageSetupDialog.Reset();

			PrintDocument pDoc = new PrintDocument();
			// A saved printer setting is reused; otherwise a copy of a new PrintDocument's default
			// printer settings is used.
			pageSetupDialog.PrinterSettings = m_printerSettings != null ? m_printerSettings : (PrinterSettings)pDoc.PrinterSettings.Clone();

			// The stored page settings are handed over as a clone, so changes made in the dialog
			// are kept only when the user confirms with OK.
			if (reset || m_pageSettings == null)
				pageSetupDialog.PageSettings = new PageSettings();
			else
				pageSetupDialog.PageSettings = (PageSettings)m_pageSettings.Clone();

			pageSetupDialog.AllowPrinter = true;
			pageSetupDialog.EnableMetric = true;
			pageSetupDialog.ShowNetwork = true;

			if (DialogResult.OK == pageSetupDialog.ShowDialog())
			{
				m_pageSettings = (PageSettings)pageSetupDialog.PageSettings.Clone();
				if (print)
					Print();
			}
		}

		/// <summary>
		/// Print with printer selection dialog ONLY.
		/// </summary>
		public void PrintWithPrinterSelection()
		{
			if (!HasRenderDevice())
			{
				return;
			}

			// On OK the chosen printer settings are cloned into m_printerSettings, so later print
			// calls use them, and the chart is printed at once.
			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = new PrintDocument();
			printDialog.PrinterSettings = m_printerSettings != null ? m_printerSettings : new PrinterSettings();

			printDialog.UseEXDialog = true;
			printDialog.AllowCurrentPage = true;
			printDialog.AllowPrintToFile = true;
			printDialog.AllowSelection = true;
			printDialog.AllowSomePages = true;
			printDialog.ShowHelp = true;
			printDialog.ShowNetwork = true;


			if (DialogResult.OK == printDialog.ShowDialog())
			{
				m_printerSettings = (PrinterSettings)printDialog.PrinterSettings.Clone();
				Print();
			}
		}

		/// <summary>
		/// Reset page settings to orginal printing.
		/// </summary>
		public void ResetPageSettings()
		{
			// With m_pageSettings null, the next print or page setup starts from new default
			// PageSettings.
			m_pageSettings = null;
		}

		/// <summary>
		/// Renders the chart once through the GDI path with a given theme and image file name. The
		/// closing state, the blocking counter and the temporary file name are saved under
		/// m_objRenderDeviceLock and restored afterwards. The counter is set to 0 while the repaint
		/// runs, so this render is not held off.
		/// </summary>
		private void YouHaveLicenseToModifyThisCall(ThemeOption themeOption, String imageSaveName)
		{
			if (!HasRenderDevice())
				return;
			lock (m_objRenderDeviceLock)
			{
				AppClosing rs = this.m_AppClosing;
				int ds = this.m_iWorkingOnCreateRendererDevice;

				this.m_AppClosing = AppClosing.PrintingAndUpdates;
				this.m_iWorkingOnCreateRendererDevice = 0;
				this.dirtyTheme = true;
				this.setThemeOption = themeOption;

				string bbbb = this.tempImageSaveName;
				this.tempImageSaveName = imageSaveName;
				this.m_bTriggerGDIRender = true;
				this.RepaintQueue(this, this, 1024, "");
				this.dirtyTheme = false;
				this.m_AppClosing = rs;
				this.m_iWorkingOnCreateRendererDevice = ds;

				this.tempImageSaveName = bbbb;
			}
		}

		/// <summary>
		/// Used to measure text string.
		/// </summary>
		public PointInt MeasureText(string text, Font font)
		{
			// If m_rd is null the check stops before HasRenderDevice, so no warning is posted in
			// that case; (0, 0) is returned either way.
			if (m_rd == null || !HasRenderDevice())
				return new PointInt(0, 0);

			RectangleRD size = GetTextSize(text, RenderHelper.SDFontConvert(font));
			// The measured size is truncated, not rounded: a width of 12.7 becomes 12.
			return new PointInt((int)size.Width, (int)size.Height);
		}

		internal PointInt MeasureText(string text, WinformDrawText useFont)
		{
			// This overload depends only on the GetTextSize delegate being set, not on
			// HasRenderDevice, so it posts no warnings.
			if (GetTextSize == null)
				return new PointInt(0, 0);
			RectangleRD size = GetTextSize(text, useFont);
			return new PointInt((int)size.Width, (int)size.Height);
		}

		internal bool DoesNotHaveTheseMethodAsUsual()
		{
			return DesignMode;
		}

		/// <summary>
		/// Print with printing margins.
		/// </summary>
		/// <param name="type">type of print</param>
		/// <param name="backgroundFill">is background drawn</param>
		/// <param name="graphFill">is graph drawn background as well</param>
		/// <param name="doubleRasterResolution">in raster type</param>
		public void Print(ImageType type, bool backgroundFill, bool graphFill, bool doubleRasterResolution, string header, string footer, bool keepAspectRatio, Padding margins)
		{
			if (!HasRenderDevice())
			{
				return;
			}

			// Make new page settings for print operation.
			PageSettings pageSettings = null;
			// The page settings are cloned so the margin overrides below do not change the stored
			// m_pageSettings.
			if (m_pageSettings != null)
				pageSettings = (PageSettings)m_pageSettings.Clone();
			else
				pageSettings = new PageSettings();

			PrintingService printingService = new PrintingService(null, null, this, pageSettings, new PrintDocument(), header, footer, GetUpdateType(), IsRenderingRunning());

			this.PrintRequest += new PrintRequestHandler(printingService.OnPrintRequest);

			if (0 <= margins.Bottom)
				pageSettings.Margins.Bottom = margins.Bottom;
			if (0 <= margins.Left)
				pageSettings.Margins.Left = margins.Left;
			if (0 <= margins.Right)
				pageSettings.Margins.Right = margins.Right;
			if (0 <= margins.Top)
				pageSettings.Margins.Top = margins.Top;

			printingService.PrintWithSelectedMethod(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, pageSettings);

			this.PrintRequest -= new PrintRequestHandler(printingService.OnPrintRequest);
		}

		#endregion Private methods

		/// <summary>
		/// Returns type of chart control based on its clr type name.
		/// </summary>
		public override string ToString()
		{
			return LC_NAME;
		}

		#region -- Custom Theming --------------------------
		// Theming

		/// <summary>
		/// Dynamic class for changing control's color scheme.
		/// <remarks>Just change property values of this class and 
		/// set Theme option to Themes.CustomTheme, then that is updated to default control</remarks>
		/// </summary>
		public ThemeBasics CustomDynamicTheme
		{
			get
			{
				return m_CustomDynamicTheme;
			}
			set
			{
				m_CustomDynamicTheme = value;
			}
		}

		/// <summary>
		/// If some of basic properties been updates
		/// </summary>
		public void UpdateCustomTheme()
		{
			// The theme colors are applied between BeginUpdate and EndUpdate so EndUpdate can
			// apply them together.
			BeginUpdate();
			SetColors(ColorTheme.CustomDynamicTheme);
			EndUpdate();
		}

		#region -- Themes --


		/// <summary>
		/// Get magma theme object.
		/// </summary>
		public ThemeBasics GetThemeMagma()
		{
			// Each theme getter passes one theme field to GetTheme, which builds the ThemeBasics
			// object.
			return GetTheme(RedMagmaTheme);
		}

		/// <summary>
		/// Get theirquoise hexagon theme object.
		/// </summary>
		public ThemeBasics GetThemeTurquoiseHexagon()
		{
			return GetTheme(TurquoiseHexagon);
		}

		/// <summary>
		/// Get auroras theme object.
		/// </summary>
		public ThemeBasics GetThemeAuroras()
		{
			return GetTheme(Auroras);
		}

		/// <summary>
		/// Get paper theme object.
		/// </summary>
		public ThemeBasics GetThemePaper()
		{
			return GetTheme(Paper);
		}

		/// <summary>
		/// Get red carbon theme object.
		/// </summary>
		public ThemeBasics GetThemeRedCarbon()
		{
			return GetTheme(RedCarbon);
		}

		public ThemeBasics GetThemeBrushedMetal()
		{
			return GetTheme(BrushedMetal);

		}
		public ThemeBasics GetThemeWorldCyberSpace()
		{
			return GetTheme(WorldCyberSpace);
		}



		#endregion Themes
		#endregion -- Custom Theming --------------------------

	}


}
