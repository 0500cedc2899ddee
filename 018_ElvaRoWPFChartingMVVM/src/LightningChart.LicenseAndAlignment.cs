using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.Xml.Serialization;
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;
using Microsoft.Win32;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode, ElvaRo.WPF.ChartingMVVM.IChartNodeInt, System.IDisposable
    {

        /// <summary>
        /// For internal use only
        /// </summary>
        public static int GpuUpdateType { get { return ElvaRo.RenderingEngine11.RenderingEngine11.GpuUpdateType; } set { ElvaRo.RenderingEngine11.RenderingEngine11.GpuUpdateType = value; } }

        private bool _CheckLicense(out int nFeatureNumber)
        {
            // Preset from the cached value, so callers get the last known feature number both when
            // validation is skipped because a licence is already held and when it is deferred by
            // returning false.
            nFeatureNumber = this.amxag;

            bool deploymentKeyChange = false;
            string deploymentKey = string.Empty;

            // The changed flag is read and cleared in one locked step, so a key change is consumed
            // by exactly one check and a second call does not validate again for the same change.
            lock (DeploymentKeyLock)
            {
                if (HasDeploymentKeyChanged)
                {
                    deploymentKeyChange = true;
                    deploymentKey = DeploymentKey;
                    HasDeploymentKeyChanged = false;
                }
            }

            if (this.m_license == null || deploymentKeyChange)
            {
                // On the UI thread, before the control is loaded and when not headless, validation
                // is put off and false is returned, leaving m_license null so a later call tries
                // again.
                if (this.Dispatcher.CheckAccess() && !this.IsLoaded && !this.m_renderOptions.HeadlessMode)
                {
                    return false;
                }

                byte[] binaryData;

                // Any failure to find or read the embedded "<namespace>.LightningChart.dlf"
                // resource, including a missing stream, ends up as null binary data rather than an
                // exception; Validate receives that null.
                try
                {
                    string text;
                    string text2;
                    Assembly assembly = ElvaRo.WPF.ChartingMVVM.ChartTools.GetAssemblyInfo(this, out text, out text2);
                    Type type = this.GetType();
                    using (Stream stream = assembly.GetManifestResourceStream(type.Namespace + ".LightningChart.dlf"))
                    {
                        using (BinaryReader binaryReader = new BinaryReader(stream))
                        {
                            binaryData = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
                        }
                    }
                }
                catch
                {
                    binaryData = null;
                }

                // The key captured inside the lock is used when a change was consumed; otherwise
                // the current DeploymentKey property is read.
                var 
                    key = deploymentKeyChange ? deploymentKey : DeploymentKey;

                bool requireDeploymentKeyForWindowsFormsApp = this.DesignMode();

                DateTime LastChecked;

                this.m_license = ElvaRo.Licensing.LicenseChecker.Validate(
                    this.GetType(),
                    new LicenseInstance(this, key, requireDeploymentKeyForWindowsFormsApp),
                    binaryData,
                    out nFeatureNumber,
                    out LastChecked,
                    ref this._featureNumbers,
                    DeploymentHandler,
                    false);

                this._drawSubscriptionEndedNag = false;
                // In design mode, a LastChecked time earlier than now sets the flag that later
                // makes ShowFloatingMessage draw the disclaimer when no error text is due.
                if (this.DesignMode() && LastChecked < DateTime.Now)
                {
                    this._drawSubscriptionEndedNag = true;
                }

                // amxag is written under the amxai lock because DeploymentHandler and
                // ReceiveWeakEvent also write it.
                lock (this.amxai)
                {
                    this.amxag = nFeatureNumber;
                }
            }
            return true;
        }

        /// <summary>
        /// Callback handed to LicenseChecker.Validate. Success starts a wait, timestamped with
        /// GetTickCount, and sets the error level to FeatureNumberTraderPro. Error stops the wait
        /// and records the error code. Any other event type throws.
        /// </summary>
        private void DeploymentHandler(DeploymentInfo deploymentInfo)
        {
            if (deploymentInfo.Type == DeploymentEventType.Success)
            {
                this.m_bWaitingForLicenseUpdate = true;
                this.m_iLicenseWaitStarted = GetTickCount();
                this._iAlfUpdateErrorLevel = FeatureNumberTraderPro;
            }
            else if (deploymentInfo.Type == DeploymentEventType.Error)
            {
                this.m_bWaitingForLicenseUpdate = false;
                this._iAlfUpdateErrorLevel = deploymentInfo.ErrorCode;
                // Only a chart currently running at FeatureNumberTraderPro is switched to the
                // reported error code; other feature numbers are left unchanged.
                if (this.amxag == FeatureNumberTraderPro)
                {
                    lock (this.amxai)
                    {
                        this.amxag = deploymentInfo.ErrorCode;
                    }
                }

                this.MessageCountDeploymentKeyUpdate();
            }
            else
            {
                throw new ArgumentException("DeploymentHandler errorCode is empty value!");
            }
        }
        
        /// <summary>
        /// Posts the redraw asynchronously to the control's dispatcher so it runs on the UI thread
        /// whatever thread raised the licence event; without a dispatcher it only reports a warning
        /// through HandleChartMessage.
        /// </summary>
        private void MessageCountDeploymentKeyUpdate()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.BeginInvoke(new Action(this._MessageCountDeploymentKeyUpdate), null);
            }
            else
            {
                this.HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, "MessageCountDeploymentKeyUpdate", "No dispatcher!", new StackTrace(1, false).ToString(), false, null);
            }
        }        
        
        internal void _MessageCountDeploymentKeyUpdate()
        {
            // A negative m_iBeginEndUpdateCount suppresses the redraw. Otherwise the path follows
            // the update mode: async mode queues a frame, thread-safe updates run RenderFrame
            // synchronously through the dispatcher, and any other mode renders directly.
            if (this.m_iBeginEndUpdateCount >= 0)
            {
                if (this.getUpdateType() == ChartUpdateTypes.Async)
                {
                    this._AskRenderFrameAsync();
                }
                else if (this.m_renderOptions != null && this.m_renderOptions.m_bThreadSafeUpdates)
                {
                    this.Dispatcher.Invoke(this.RenderFrame);
                }
                else
                {
                    this._DrawImmediatelyFromLicensingThread();
                }
            }
        }

        internal bool Are3DCalculationsDisabled()
        {
            // 3D calculations count as disabled exactly when m_bPixelOffsetRequired is false.
            return !this.m_bPixelOffsetRequired;
        }

        internal bool IsOutsideDirectXViews()
        {
            return true;
        }

        /// <summary>
        /// Charts origin (0, 0) position relative to Parent visual element..
        /// </summary>
        /// <returns>Origin point in last operating system pixel units.</returns>
        public PointFloat PixelAlignmentOffset()
        {
            // Returns the stored amxby as it is; CalculatePixelAlignmentOffset does not assign it.
            return this.amxby;
        }

        /// <summary>
        /// Calculate pixel alignment offset.
        /// </summary>
        /// <param name="ReparseParent">Should reparse potentially changed parent.</param>
        /// <returns>Origin point location as last operating system pixel unit.</returns>
        public PointFloat CalculatePixelAlignmentOffset(bool ReparseParent = true)
        {
            Visual v;
            // The inner canvas is measured only while it is the control's current Content;
            // otherwise the control itself is used.
            if (this.m_canvas != null && this.m_canvas == this.Content)
            {
                v = this.m_canvas;
            }
            else
            {
                v = this;
            }
            Visual basicTransformation = v;
            Visual visualTop;
            // Walking up to the visual root is skipped when ReparseParent is false and a root is
            // already cached, at the price of using a root that may no longer be current.
            if (ReparseParent || this.m_VisualRoot == null)
            {
                visualTop = basicTransformation;
                while (VisualTreeHelper.GetParent(visualTop) is Visual vParent)
                {
                    visualTop = vParent;
                }
                this.m_VisualRoot = visualTop;
            }
            else
            {
                visualTop = this.m_VisualRoot;
            }

            // A visual that is its own root is not attached to a tree, so there is no offset to
            // measure and NaN is returned for both axes.
            if ((Visual)basicTransformation == (Visual)visualTop || visualTop == null)
            {
                return new PointFloat(float.NaN, float.NaN);
            }

            var transform = basicTransformation.TransformToAncestor(visualTop) as System.Windows.Media.Transform;

            var matrix = transform.Value;

            // Only the fractional part of each scaled offset is kept, and C# % keeps the sign of
            // the dividend. For example, OffsetX 10.25 with amxbu 1.5 gives 15.375, so 0.375 is
            // returned; an offset of -2.25 with a scale of 1 gives -0.25.
            return new PointFloat(
                ((float)matrix.OffsetX * this.amxbu) % 1f,
                ((float)matrix.OffsetY * this.m_fDPIYCoeff) % 1f);
        }

        /// <summary>
        /// Assert that pixel alignment is OK.
        /// </summary>
        /// <returns>True if chart origin is perfecly aligned on screen (it has been positioned to some integer coordinates).</returns>
        public bool IsPixelAlignmentOK()
        {
            // This always re-walks the parent chain. A detached chart yields NaN, and
            // Math.Abs(NaN) < 0.0001 is false, so the result is false.
            var offset = this.CalculatePixelAlignmentOffset();
            return Math.Abs(offset.X) < 0.0001 && Math.Abs(offset.Y) < 0.0001;
        }

        internal void _DrawImmediatelyFromLicensingThread()
        {
            this.RenderFrame();
        }
        /// <summary>
        /// Choose error message show in chart.
        /// </summary>
        /// <param name="errorCode">Error code from _licence activation.</param>
        private static string Code2ErrorChooser(AlfErrorLevel errorCode)
        {
            if (errorCode == AlfErrorLevel.AssemblyTooNew)
            {
                return "Error: AssemblyTooNew";
            }
            else if (errorCode == AlfErrorLevel.Debugger)
            {
                return "Error: Debugger";
            }
            else if (errorCode == AlfErrorLevel.Deactivated)
            {
                return "Error: Deactivated";
            }
            else if (errorCode == AlfErrorLevel.Designer)
            {
                return "Error: Designer";
            }
            else if (errorCode == AlfErrorLevel.FloatingFailed)
            {
                return "Error: FloatingFailed";
            }
            else if (errorCode == AlfErrorLevel.LicenseDataInvalid)
            {
                return "Error: LicenseDataInvalid";
            }
            else if (errorCode == AlfErrorLevel.MonkeyBusiness)
            {
                return "Error: MonkeyBusiness";
            }
            else if (errorCode == AlfErrorLevel.NotActivated)
            {
                return "Error: NotActivated";
            }
            else if (errorCode == AlfErrorLevel.NotActivatedToThisMachine)
            {
                return "Error: NotActivatedToThisMachine";
            }
            else if (errorCode == AlfErrorLevel.NoLicenseAvailable)
            {
                return "Error: NoLicenseAvailable";
            }
            else if (errorCode == AlfErrorLevel.DateExpired)
            {
                return "Error: DateExpired";
            }
            else if (errorCode == AlfErrorLevel.EvaluationExpired)
            {
                return "Error: EvaluationExpired";
            }
            else if (errorCode == AlfErrorLevel.ArctionServerPingFailed)
            {
                return "Error: LC WPF Outdated";
            }
            else if (errorCode == AlfErrorLevel.CustomerServerPingFailed)
            {
                return "Error: LC WPF Outdated";
            }
            else if (errorCode == AlfErrorLevel.InternetServerPingFailed)
            {
                return "Error: LC WPF Outdated" + System.Environment.NewLine + System.Environment.NewLine +
                       "Note: In order to run unactivated version with University or Trader Pro deployment key, please install Microsoft .NET Framework 4.7.2 or newer to your computer. License Internet connection check fails. Please check that you have open Internet connection and firewall settings are OK";
            }
            else
            {
                return errorCode.ToString();
            }
        }

        /// <summary>
        /// Receives licence data through the weak-event pattern. It takes Data1 from the event
        /// arguments as the new feature number, stores it under the amxai lock, posts a redraw, and
        /// returns true to report the event as handled.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type type, object sender, EventArgs e)
        {
            ElvaRo.Licensing.CustomDataEventArgs customEvent = e as ElvaRo.Licensing.CustomDataEventArgs;
            lock (this.amxai)
            {
                this.amxag = customEvent.Data1;
            }

            this.Dispatcher.BeginInvoke(new Action(_MessageCountDeploymentKeyUpdate), null);

            return true;
        }

        /// <summary>
        /// Called when the resize timer fires; it renders once and does not start the timer again.
        /// </summary>
        private void ResizeTimerTimeout(object sender, EventArgs e)
        {
            // Make sure we aren't overrunning
            this.m_tDrawTimer.Stop();

            // This means that we aren't in the middle of resizing anymore
            this.m_bWaitingForRefresh = false;

            this.RenderFrame();
        }

        private void _AskRenderFrameAsync()
        {
            // Requests are coalesced: while a delayed draw runs or a frame is already queued,
            // further calls add nothing. m_bWaitingForFrame stays set, so later calls return early
            // until it is reset.
            if (m_bInDelayedDraw)
                return;

            if (m_bWaitingForFrame)
                return;

            m_bWaitingForFrame = true;

			// The delegate is created once and reused, so repeated requests do not allocate a new
			// one.
			if(m_ActionDrawChart == null)
			{
				m_ActionDrawChart = RenderFrame;
			}

            // The frame is queued at m_priorityTimer priority and renders later, not during this
            // call.
            Dispatcher.BeginInvoke(m_ActionDrawChart, m_priorityTimer);            
        }


        /// <summary>
        /// With the Conditional attribute, calls to this method are dropped unless the
        /// DEBUG_CAM_LOCATION symbol is defined.
        /// </summary>
        [Conditional("DEBUG_CAM_LOCATION")]
        private void _DebugNeedsUpdate()
        {
        }

        /// <summary>
        /// Draws the licence overlay for a frame. eError picks the mode: 0 shows "no licence", 1
        /// builds combined message text, 2 shows either error text or the logo with the evaluation
        /// watermark, and any other value shows the logo. Zoom-rectangle drawing is always turned
        /// off, and hint text is always drawn last.
        /// </summary>
        private void ShowFloatingMessage(bool verifyOk, int eError, int iLevel, string sDetailedInformation, bool bShowPersistentErrorMessage)
        {
            // Scroll bars are hidden and the title is rendered only when verification succeeded.
            if (verifyOk)
            {
                if (this.m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar s in this.m_listHorizontalScrollBars)
                        this.HideChild(s);
                }
                if (this.m_listVerticalScrollBars != null)
                {
                    foreach (VerticalScrollBar s in this.m_listVerticalScrollBars)
                        this.HideChild(s);
                }
                this.RenderChartTitle(this.m_activeView);
            }
            this.m_rd.ZoomRectEnabled = false;
            if (this.m_chartOptions.m_bShowDebugData)
            {
                this.RenderDebugData();
            }

            bool isAcademic = this.m_license == null ? false : this.m_license.IsAcademic;
            switch (eError)
            {
                case 0:
                    this.RenderCenterText(Code2ErrorChooser(AlfErrorLevel.NoLicenseAvailable));                    
                    break;
                case 1:
                    StringBuilder sb = null;
                    if(iLevel > 0)
                    {
                        if (iLevel != (int)AlfErrorLevel.Designer ||
                            this.m_license == null || 
                            !(this.m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense))
                        {
                            sb = new StringBuilder();
                            sb.Append(Code2ErrorChooser((AlfErrorLevel)iLevel));
                        }
                    }
                    // Detailed information and the limited-frame-rate text are joined with line
                    // breaks after whatever text came before; each part is optional.
                    if (sDetailedInformation != null)
                    {
                        if (sb == null)
                        {
                            sb = new StringBuilder();
                            sb.Append(sDetailedInformation);
                        }
                        else
                        {
                            sb.AppendLine();
                            sb.Append(sDetailedInformation);
                        }
                    }

                    if (bShowPersistentErrorMessage)
                    {
                        if (sb == null)
                        {
                            sb = new StringBuilder();
                        }
                        else
                        {
                            sb.AppendLine();
                        }
                        sb.Append(m_strLimitedFrameRate);
                    }

                    if (sb != null)
                    {
                        this.RenderCenterText(sb.ToString());
                    }
                    else if (this._drawSubscriptionEndedNag)
                    {
                        this.RenderDisclaimer();
                    }
                    else
                    {
                        if (isAcademic)
                        {
                            this.RenderCopyright();
                        }
                    }
                    break;
                case 2:
                    if (iLevel > 0)
                    {
                        this.RenderCenterText(Code2ErrorChooser((AlfErrorLevel)iLevel));
                    }
                    else
                    {
                        this.RenderLogo();

                        var trialMinutes = GetTickCount();
                        // Remaining evaluation days are fetched through LicenseHandler on first
                        // use, when the stored tick is 0, and afterwards only when more than
                        // 43,200,000 ticks have passed by GetTickDifference. Frames in between
                        // reuse the cached count.
                        if (this.GetTickDifference(trialMinutes, this.m_iLastTickCountForEvalLicense) > 43200000
                            || this.m_iLastTickCountForEvalLicense == 0)
                        {
                            this.m_iLastTickCountForEvalLicense = trialMinutes;
                            var licenceHandler = new LicenseHandler();
                            var info = licenceHandler.GetLicenseInfo();
                            this.m_iLastRemainingUsageDaysForEvalLicense = info.RemainingUsageDays;
                        }


                        // Both branches draw the same text; only the boolean argument differs, and
                        // it is true when five or fewer days remain.
                        if(this.m_iLastRemainingUsageDaysForEvalLicense <= 5)
                        {
                            this.RenderWatermark($"Note:, only {this.m_iLastRemainingUsageDaysForEvalLicense} days of test usage remains.", true);
                        }
                        else
                        {
                            this.RenderWatermark($"Note:, only {this.m_iLastRemainingUsageDaysForEvalLicense} days of test usage remains.", false);
                        }
                    }
                    break;
                default:
                    this.RenderLogo();
                    break;
            }

            this.RenderHintText();
        }

    }
}
