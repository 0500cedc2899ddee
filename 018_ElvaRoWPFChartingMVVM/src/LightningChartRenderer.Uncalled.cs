// Out of the build: LightningChartRenderer.cs's OnRE_IEMessage, moved here verbatim (lead rule: uncalled members).
// Nothing calls or subscribes it, and it switches on IApplicationMessage / RenderingEngineBase.EngineMessageType,
// which no part declares; the engine-message path of 016 (LanneRen.cs m_rd_OnEngineMessage) has no 018 hook.
namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    using ElvaRo.Licensing;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingEngine.RenderingEngineBase;
    using ElvaRo.WPF.ChartingMVVM;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Views.View3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using System.Timers;

    using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
    using System.Net;
    using System.IO;
    using System.Linq;
    using ViewBase = ElvaRo.WPF.ChartingMVVM.Views.ViewBase;


    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Maps a render-engine message to a chart message. Unknown types are reported as Warning
        /// with type EngineMessage. The message is always reported before any special action runs.
        /// </summary>
        internal void OnRE_IEMessage(IApplicationMessage appMessage)
        {
            MessageSeverity _msgSeverity = MessageSeverity.Information;
            MessageType _msgType = MessageType.Unknown;
            switch (appMessage.m_messageType)
            {
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderDeviceIsLost:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderDeviceIsLost;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderInvalidCall:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderInvalidCall;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.TextureCreateError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.TextureCreateError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.PerformanceWarning:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.PerformanceWarning;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferAvailable:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.FrontBufferAvailable;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferNotAvailable:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.FrontBufferNotAvailable;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.SharpDXBufferCreationError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.SharpDXBufferCreationError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RequirementsNotMet:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RequirementsNotMet;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.ResourceHandlingError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.ResourceHandlingError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.ImagePresentationTimeout:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.ImagePresentationTimeout;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderingDeviceBlacklisted:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderingDeviceBlacklisted;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderDeviceCreateFailed:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderDeviceCreateFailed;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.ShaderLoadingFailed:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.ShaderLoadingFailed;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.MemoryAllocationError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.MemoryAllocationError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.InvalidSaveFileFormat:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.InvalidSaveFileFormat;
                    break;
                default:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.EngineMessage;
                    break;
            } // end of switch
            HandleChartMessage(_msgSeverity, _msgType, appMessage.m_strMessage, appMessage.m_strStringParameter, "", false, null);

            // some special actions that needs to be done
            if (appMessage.m_messageType == RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferAvailable)
            {
                ResetRenderTimer();
                // The display state changes only if the engine confirms the front buffer is
                // available now. The visual is invalidated either way.
                if (m_rd.IsReadyForDrawing())
                {
                    m_deviceState = DisplayState.DisplayFrontBufferReady;
                }
                InvalidateVisual();
            }
            else if (appMessage.m_messageType == RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferNotAvailable)
            {
                if (!m_rd.IsReadyForDrawing())
                {
                    m_deviceState = DisplayState.DisplayStopped;
                    m_tmrBackGroundUpdater?.Stop();
                }
                InvalidateVisual();

            }
            else if (appMessage.m_messageType == RenderingEngine.RenderingEngineBase.EngineMessageType.MultisamplingQualityLevels)
            {
                InvalidateVisual();
            }
            else if (appMessage.m_messageType != RenderingEngine.RenderingEngineBase.EngineMessageType.ImagePresentationTimeout &&
                     appMessage.m_messageType != RenderingEngine.RenderingEngineBase.EngineMessageType.ShaderLoadingFailed)
            {
                RestartRendering();
            }
        }
    }
}
