// The creation of the chart's engine: RecreateRenderDevice, which InitializeRenderingDevice (LanneRen.HardwareAndColors, LanneRen.DrawChartMain)
// calls, with m_deviceTypeCurrent, m_listEngineInitResults (GetLastEngineInitResults), GenEngineInitSettings and
// HandleChartMessage. ControlLoadedWPF is the Loaded handler LanneRen.cs registers.
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Raised when the chart has created its rendering engine (the round views subscribe to it; the delegate stands in
        /// LightningChart.DelegatesAndEnums).
        /// </summary>
        public event RenderingEngineChangedHandler RenderingEngineChanged;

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

        /// <summary>
        /// Loaded handler: with a size, the engine is created if there is none (InitializeRenderingDevice), and the XY
        /// view's graph area is taken.
        /// </summary>
        private void ControlLoadedWPF(object sender, RoutedEventArgs e)
        {
            // With no area only a redraw is requested.
            if (this.ActualWidth <= 0 || this.ActualHeight <= 0)
            {
                RequestRenderingWpf();
                return;
            }

            if (this.m_rd == null)
            {
                RecreateRenderDevice();
            }

            if (this.m_rd != null)
            {
                this.m_rd.EnableAntiAlias(false);
            }
            else
            {
                RequestRenderingWpf();
            }

            if (this.m_viewXY != null)
            {
                this.m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
                this.m_viewXY.m_drawRoundGraphRect = m_viewXY.GetMarginsRectNonDPI();
            }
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
            m_deviceTypeCurrent = RendererDeviceType.None;
            m_iRenderEngine = -1;
            m_listEngineInitResults = new List<EngineInitResult>();

            EngineInitSettings settings = GenEngineInitSettings();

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
                m_listEngineInitResults.Add(new EngineInitResult(candidate, inited, exceptions, new List<EngineWarning>()));
                if (inited)
                {
                    m_rd = engine;
                    m_deviceTypeCurrent = candidate;
                    m_iRenderEngine = d11 ? 11 : 9;
                    // GetRenderDeviceInfo's MaxAntiAliasLevel (set nowhere else): the started engine's.
                    m_maxAntiAliasLevel = engine.MaxAntiAliasLevel();
                    // The string measurer is bound to one engine instance (LanneRen.DrawChart's engine swap rebinds it too).
                    UpdateEngineDelegates(null);
                    break;
                }
                if (engine != null)
                {
                    engine.Dispose();
                }
            }

            if (m_rd != null && RenderingEngineChanged != null)
            {
                RenderingEngineChanged(m_deviceTypeCurrent, GetRenderDeviceInfo(), this, DateTime.Now);
            }
            // The failed-start count that CheckVisualErrorReport (LightningChart.cs) compares with m_iEngineInitFailCountLimit before it
            // shows the engine error text (the device timer retries every 500 ms); a started engine clears it, so the text goes.
            m_iEngineInitFailCount = m_rd == null ? m_iEngineInitFailCount + 1 : 0;
            if (m_rd == null && candidates.Length > 0)
            {
                HandleChartMessage(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, EngineInitResultsToString(m_listEngineInitResults));
            }
        }
    }
}
