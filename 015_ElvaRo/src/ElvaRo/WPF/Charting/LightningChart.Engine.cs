using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
	// The creation of the chart's engine (m_rd). InitializeRenderingDevice (LanneRen.BarGroupsAndTouch) and LanneRen
	// call RecreateRenderDevice; LanneRen.BarGroupsAndTouch compares m_currentDeviceType, GetLastEngineInitResults (LightningChart.EventsAndThemeColors)
	// copies rbjby and RenderOptionsCommon reads ActiveDeviceType. The attempt tries the candidates in the order the
	// device type gives, the first whose Initialize returns true is kept, each failed one is disposed, every
	// attempt is recorded, and a RenderDeviceCreateFailed message tells that none could be made. The
	// engines are the core's: RenderingEngine11 (Direct3D 11, WARP for software) and RenderingEngine9;
	// whether Direct3D is there is the core's Initialize's answer.
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Raised when the chart has created its rendering engine (the round views subscribe to it; the delegate is
		/// declared in LightningChart.DelegatesAndEnums).
		/// </summary>
		public event RenderingEngineChangedHandler RenderingEngineChanged;

		// The device type of the engine in m_rd.
		internal RendererDeviceType m_currentDeviceType = RendererDeviceType.None;

		// What the last creation tried and how each attempt ended.
		internal List<EngineInitResult> rbjby = new List<EngineInitResult>();

		/// <summary>
		/// The device type of the engine in use; None when there is none.
		/// </summary>
		public RendererDeviceType ActiveDeviceType
		{
			get { return m_currentDeviceType; }
		}

		// Design mode (rbjoc: LightningChart.Engine and LightningChart.FrameLoop hand it to the engine options, the evaluation nag halves its image and the
		// design-time hints show under it): a call from another thread counts too.
		internal bool IsDesignMode()
		{
			return !Dispatcher.CheckAccess() || System.ComponentModel.DesignerProperties.GetIsInDesignMode(this);
		}

		private static RendererDeviceType[] GetDeviceCandidates(RendererDeviceType requested)
		{
			switch (requested)
			{
				case RendererDeviceType.Auto:
				case RendererDeviceType.AutoPreferD11:
					return new[] { RendererDeviceType.HardwareOnlyD11, RendererDeviceType.SoftwareOnlyD11, RendererDeviceType.HardwareOnlyD9, RendererDeviceType.SoftwareOnlyD9 };
				case RendererDeviceType.AutoPreferD9:
					return new[] { RendererDeviceType.HardwareOnlyD9, RendererDeviceType.SoftwareOnlyD9, RendererDeviceType.HardwareOnlyD11, RendererDeviceType.SoftwareOnlyD11 };
				case RendererDeviceType.None:
					return new RendererDeviceType[0];
				default:
					return new[] { requested };
			}
		}

		// Whether the requested device type admits the engine's type: None and the Auto types admit any engine, the
		// others only their own.
		internal static bool IsDeviceTypeIncluded(RendererDeviceType requested, RendererDeviceType active)
		{
			if (requested == RendererDeviceType.None)
			{
				return active != RendererDeviceType.None;
			}
			return Array.IndexOf(GetDeviceCandidates(requested), active) >= 0;
		}

		private void RecreateRenderDevice()
		{
			if (m_renderOptions == null)
			{
				return;
			}
			if (m_rd != null)
			{
				IRenderingEngine previous = m_rd;
				m_rd = null;
				m_OrgEngine = null;
				previous.Dispose();
			}
			// The pending request is served by this creation.
			m_bUpdateRenderOptions = false;
			m_currentDeviceType = RendererDeviceType.None;
			m_iRenderEngine = -1;
			rbjby = new List<EngineInitResult>();

			EngineInitSettings settings = ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineInitSettings(m_renderOptions);
			settings.wpfControl = true;
			settings.HeadlessMode = m_bHeadlessMode;
			settings.sizeDPIFactor = new ElvaRo.RenderingDefinitions.SizeFloat((float)DpiHelper.DpiXFactor, (float)DpiHelper.DpiYFactor);
			settings.designMode = IsDesignMode();

			RendererDeviceType[] candidates = GetDeviceCandidates(m_renderOptions.m_deviceType);
			foreach (RendererDeviceType candidate in candidates)
			{
				bool d11 = candidate == RendererDeviceType.HardwareOnlyD11 || candidate == RendererDeviceType.SoftwareOnlyD11;
				bool hardware = candidate == RendererDeviceType.HardwareOnlyD11 || candidate == RendererDeviceType.HardwareOnlyD9;
				IRenderingEngine engine = null;
				bool inited = false;
				List<Exception> exceptions = new List<Exception>();
				try
				{
					engine = d11 ? new global::ElvaRo.RenderingEngine11.RenderingEngine11() : new global::ElvaRo.RenderingEngine9.RenderingEngine9();
					settings.deviceType = hardware ? DeviceType.Hardware : DeviceType.Software;
					inited = engine.Initialize(this, settings);
				}
				catch (Exception ex)
				{
					exceptions.Add(ex);
					inited = false;
				}
				if (engine != null && engine.GetInitException() != null)
				{
					exceptions.AddRange(engine.GetInitException());
				}
				rbjby.Add(new EngineInitResult(candidate, inited, exceptions, new List<EngineWarning>()));
				if (inited)
				{
					m_rd = engine;
					// The chart hears the engine's messages (front buffer lost/back, device errors); DisposeRenderingEngines unhooks it.
					m_rd.EngineMessage += m_rd_OnEngineMessage;
					m_currentDeviceType = candidate;
					m_iRenderEngine = d11 ? 11 : 9;
					break;
				}
				if (engine != null)
				{
					engine.Dispose();
				}
			}

			if (m_rd != null && RenderingEngineChanged != null)
			{
				RenderingEngineChanged(m_currentDeviceType, GetRenderDeviceInfo(), this, DateTime.Now);
			}
			if (m_rd == null && candidates.Length > 0)
			{
				OnChartMessage(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, EngineInitResultsToString(rbjby));
			}
		}
	}
}
