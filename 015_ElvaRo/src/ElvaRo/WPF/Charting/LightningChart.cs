/*
 * Tracks the chart's license status and applies it to rendering, computes the pixel-alignment
 * offset, and draws a debug test pattern. StartLicenseCheck validates the deployment key on the
 * first call, and again after the key changes, storing the validator result in rbjbz and the
 * feature number in rbiyl. DeploymentCallback and the weak-event receiver later update rbiyl and
 * queue RestrictView on the dispatcher. RestrictView redraws through an async, dispatcher-invoked
 * or direct update, and DrawError picks the on-screen overlay from the error code. rbiyl is always
 * written under the rbiyn lock, and the key-changed flag under DeploymentKeyLock.
 */
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Views;
using static ElvaRo.WPF.Charting.Views.View2D;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using ElvaRo.WPF.Charting;
using IDataErrorInfo = System.ComponentModel.IDataErrorInfo;
using Matrix = System.Windows.Media.Matrix;
using PointF = System.Drawing.PointF;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    ///     This is the class for the Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        ///     Draw a square on the bottom left corner of the screen, to indicate onscreen rendering area, when debuggin.
        /// </summary>
        private void DrawSq()
        {
            // The four points outline a 5×5 pixel square with corners (100,100) and (105,105).
            ElvaRo.RenderingDefinitions.PointFloat[] ptfb = new ElvaRo.RenderingDefinitions.PointFloat[4];
            ptfb[0] = new ElvaRo.RenderingDefinitions.PointFloat(100f, 100f);
            ptfb[1] = new ElvaRo.RenderingDefinitions.PointFloat(100f, 105f);
            ptfb[2] = new ElvaRo.RenderingDefinitions.PointFloat(105f, 105f);
            ptfb[3] = new ElvaRo.RenderingDefinitions.PointFloat(105f, 100f);

            // The line draw data is built once and cached in rbiwo, so later calls reuse it and
            // ignore any change to ptfb until rbiwo is cleared.
            if (rbiwo == null)
            {
                rbiwo = m_rd.MakeLineDrawData(ptfb, false, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                    ColorRD.Purple.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true,
                    false, true);
            }

            m_rd.DrawWithDrawData(rbiwo);
            float ox = 110;
            float oy = 100;
            // Each rectangle is 5×5 with alpha 120 of 255, so overlaps show as blended colour.
            // Rows step down by about 10 pixels in Y, while X shifts by fractions such as -0.5,
            // -0.4, -0.6 and -0.9, which shows how sub-pixel positions are rasterized.
            m_rd.DrawRect(new RectangleRD(ox + 0, oy + 0, 5, 5), ColorRD.FromArgb(120, ColorRD.Orange));
            m_rd.DrawRect(new RectangleRD(oy - 0.5f, oy + 0.5f + 9, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(oy + 0, oy + 0 + 30, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(oy - 0.4f, oy + 40, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(oy - 0.5f, oy + 50, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(oy - 0.6f, oy + 60, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(oy - 0.9f, oy + 70, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            // ox - ox is zero, so from here the rectangles start near X = 0 and differ only by
            // fractional X (0.1, -0.3, 0.6) or fractional width (5.2, 5.6).
            m_rd.DrawRect(new RectangleRD(ox - ox, oy + 80, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(ox - ox + 0.1f, oy + 90, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(ox - ox, oy + 100, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(ox - ox, oy + 110, 5.2f, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(ox - ox, oy + 120, 5.6f, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(ox - ox - 0.3f, oy + 140, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.DrawRect(new RectangleRD(ox - ox + 0.6f, oy + 150, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
        }

        #region UpdateType

        /// <summary>
        ///     Gets or sets the GPU update type used by the rendering engine.
        /// </summary>
        public static int GpuUpdateType
        {
            // This is static and forwards to the DirectX 11 engine, so the setting applies to every chart
            // in the process.
            get => ElvaRo.RenderingEngine11.RenderingEngine11.GpuUpdateType;
            set => ElvaRo.RenderingEngine11.RenderingEngine11.GpuUpdateType = value;
        }

        #endregion

        #region extra license checks


        /// <summary>
        ///     Restricting this instance properties based on deployment key type.
        /// </summary>
        private bool StartLicenseCheck(out int featureNumber)
        {
            // Defaults the output to the stored feature number, so a call that skips validation
            // still reports the current value.
            featureNumber = rbiyl;
            var hasDeploymentKeyChanged = false;
            var newDeploymentKey = string.Empty;
            // The flag is read, the key copied and the flag cleared in one locked step, so a key
            // set concurrently is either used now or stays flagged for the next call.
            lock (DeploymentKeyLock)
            {
                if (HasDeploymentKeyChanged)
                {
                    hasDeploymentKeyChanged = true;
                    newDeploymentKey = DeploymentKey;
                    HasDeploymentKeyChanged = false;
                }
            }

            // First license check
            if (rbjbz == null || hasDeploymentKeyChanged)
            {
                // On the dispatcher thread, validation waits until the control is loaded unless
                // headless mode is on. Returning false tells the caller no check ran, and rbjbz
                // stays null, so the next call tries again.
                if (Dispatcher.CheckAccess() && !IsLoaded && !m_renderOptions.HeadlessMode)
                {
                    return false;
                }

                byte[] salt;

                // The salt is read from an embedded resource named after the namespace plus
                // ".imge". Any failure, including a missing resource giving a null stream to
                // BinaryReader, leaves salt null and validation still runs.
                try
                {
                    var assembly = ChartTools.GetAssemblyInfo(this, out _, out _);
                    var nameSpaceName = GetType().Namespace;

                    using (var stream = assembly.GetManifestResourceStream(nameSpaceName + ".imge"))
                    using (var reader = new BinaryReader(stream))
                    {
                        // Reads the whole stream; the length is cast to int.
                        salt = reader.ReadBytes((int)reader.BaseStream.Length);
                    }
                }
                catch (Exception)
                {
                    salt = null;
                }

                var newKey = newDeploymentKey;
                // When the key did not change, newDeploymentKey is still empty, so the current
                // DeploymentKey is used. When it did change, the copy taken under the lock is used
                // even if it is empty.
                if (hasDeploymentKeyChanged == false && newDeploymentKey == "")
                {
                    newKey = DeploymentKey;
                }

                // The designer check if evaluation control is enabled.
                var LicensedInDesigner = IsDesignMode();

                // Validate returns the object kept in rbjbz, fills featureNumber and
                // expirationDate, may update _featureNumbers, and keeps DeploymentCallback for
                // later enable and disable events.
                rbjbz = LicenseChecker.Validate(this.GetType(),
                    new LicenseInstance(this, newKey, LicensedInDesigner), salt, out featureNumber,
                    out var expirationDate, ref _featureNumbers, DeploymentCallback, false);

                rbjbc = false;
                // rbjbc is recomputed on every validation and is true only in design mode with an
                // expiration date already past; DrawError then shows the corner overlay in
                // evaluation state.
                if (IsDesignMode() && expirationDate < DateTime.Now)
                {
                    rbjbc = true;
                }

                // Same lock as the callbacks use, so a callback writing rbiyl cannot interleave
                // with this write.
                lock (rbiyn)
                {
                    rbiyl = featureNumber;
                }
            } // End of first time license check.

            // True means validation either ran now or was not needed, because rbjbz exists and the
            // key is unchanged.
            return true;
        }

        private void DeploymentCallback(DeploymentInfo deploymentInfo)
        {
            // Enable records the tick count in rbiyq and sets rbiym to FeatureNumberTraderPro, but
            // schedules no redraw. Disable stores the error code in rbiym and then queues a
            // redraw.
            if (deploymentInfo.Type == DeploymentEventType.EnableLicense)
            {
                // Enable full usage.
                rbiyo = true;

                rbiyq = GetTickCount();
                rbiym = FeatureNumberTraderPro;
            }
            else if (deploymentInfo.Type == DeploymentEventType.DisableLicense)
            {
                // Set registration state and usage, based on error code.
                rbiyo = false;
                rbiym = deploymentInfo.ErrorCode;
                // rbiyl is replaced by the error code only when it currently equals
                // FeatureNumberTraderPro; any other feature number is kept.
                if (rbiyl == FeatureNumberTraderPro)
                {
                    lock (rbiyn)
                    {
                        rbiyl = deploymentInfo.ErrorCode;
                    }
                }

                UpdateChartOnNewLicenseStatus();
            }
            else
            {
                // Any other event type throws back to whoever invoked the callback.
                throw new ArgumentException("Invalid license call-back event type.");
            }
        }

        private void UpdateChartOnNewLicenseStatus()
        {
            // RestrictView is queued rather than called, so this can run on any thread without
            // touching the visual tree. Without a dispatcher, a warning chart message is raised
            // instead, with a stack trace that skips this frame.
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(new Action(RestrictView), null);
            }
            else
            {
                OnChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed,
                    "Frame rendering failed",
                    "No dispatcher available for performing async operation", new StackTrace(1, false).ToString(), false, null);
            }
        }

        /// <summary>
        ///     Redraws the chart after the license status has changed.
        /// </summary>
        internal void RestrictView()
        {
            // Nothing is redrawn while m_iUpdateCount is negative.
            if (m_iUpdateCount >= 0)
            {
                // Async updates go through DelayedDrawAdapter, which lets at most one frame wait.
                // Thread-safe updates marshal synchronously with Dispatcher.Invoke. Otherwise the
                // chart is drawn at once on the calling thread.
                if (GetUpdateType() == ChartUpdateTypes.Async)
                {
                    DelayedDrawAdapter();
                    return;
                }

                if (m_renderOptions != null && m_renderOptions.m_bThreadSafeUpdates)
                {
                    Dispatcher.Invoke(UpdateChartNowAction, null);
                    return;
                }

                UpdateChartNow();
            }
        }

        /// <summary>
        /// Always returns true, whatever the license state.
        /// </summary>
        internal bool CheckDeploymentRestrictions()
        {
            return true;
        }

        #endregion

        /// <summary>
        ///     Last offset in pixels for 3D, that needed to be applied on global level in order to be pixel-aligned,
        ///     or to protect against floating-point imprecision.
        /// </summary>
        public PointFloat PixelAlignmentOffset()
        {
            // Returns the stored rbjan converted to the chart point type without recomputing; call
            // CalculatePixelAlignmentOffset for a fresh value.
            return rbjan.ToChartType();
        }

        /// <summary>
        ///     Calculate offset in pixels in case not enough precision to draw floating-point values correctly.
        /// </summary>
        public PointFloat CalculatePixelAlignmentOffset(bool ReparseParent = true)
        {
            Visual mt0;
            // m_canvas is used as the measured visual only while it is actually the current Content.
            if (m_canvas != null && m_canvas == Content)
            {
                mt0 = m_canvas;
            }
            else
            {
                mt0 = this;
            }

            var mt = mt0;
            // Walking up to the root is repeated only when asked or when no root is cached.
            // Passing false reuses rbizh, which is stale if the control has moved to another
            // visual tree.
            if (ReparseParent || rbizh == null)
            {
                Visual x = mt;
                while (VisualTreeHelper.GetParent(x) is Visual parentCandidate)
                {
                    x = parentCandidate;
                }

                rbizh = x;
            }

            // Not currently rendered.
            if (rbizh == mt || rbizh == null)
            {
                // A visual that is its own root is not in a rendered tree, so both coordinates are
                // NaN. IsPixelAlignmentOK then returns false, because every comparison with NaN is
                // false.
                return new PointFloat(float.NaN, float.NaN);
            }
            // Takes the offset of the measured visual relative to the root.
            var mat = (mt.TransformToAncestor(rbizh) as Transform).Value;
            // The offset is scaled by rbjaj or rbjak, and % 1 keeps the fractional part with the
            // sign of the offset. For example, OffsetX 10.25 with a factor of 1.5 gives 15.375 % 1
            // = 0.375, while -0.25 gives -0.25.
            return new PointFloat((float)mat.OffsetX * rbjaj % 1, (float)mat.OffsetY * rbjak % 1);
        }

        /// <summary>
        ///     Test does <see cref="CalculatePixelAlignmentOffset"/> return X and Y as zero.
        /// </summary>
        public bool IsPixelAlignmentOK()
        {
            var pxO = CalculatePixelAlignmentOffset(true);
            // Both axes must be within 0.0001 of zero; NaN from an unrendered control fails.
            var isOk = Math.Abs(pxO.X) < 0.0001 && Math.Abs(pxO.Y) < 0.0001;
            return isOk;
        }

        /// <summary>
        /// Renderer will adapt itself to the pixel alignment offset and center measures to the middle of a pixel.
        /// (ExceptionInfo's chart report reads it.)
        /// </summary>
        internal bool IsPixelAlignmentOn()
        {
            // Always true, so callers always see alignment as on.
            return true;
        }

        /// <summary>
        ///     Converts license error level to message as string.with additional information from AlfErrorLevel.
        /// </summary>
        /// <param name="error"> The type of license error message. </param>
        /// <returns> The message as string in specific conditions. </returns>
        private static string ConvertErrorLevelToText(AlfErrorLevel error)
        {
            string result;

            // Switches on the integer value. The three server-ping failures share one message, and
            // the internet case adds a proxy hint. Unlisted values fall to the default.
            switch ((int)error)
            {
                case (int)AlfErrorLevel.AssemblyTooNew:
                    result = "The minor version of the assembly is too new for the major version of the active license in the license database. Please download an updated LightningChart library from www.chartvendor.example.";
                    break;

                case (int)AlfErrorLevel.Debugger:
                    result = "No debuggers are allowed of detected for Lightning Chart Evaluation version.";
                    break;

                case (int)AlfErrorLevel.Deactivated:
                    result =
                        "License has been either locked by protection system or running with different windows session ID.";
                    break;

                case (int)AlfErrorLevel.Designer:
                    result =
                        "Evaluation version is not allowed in Microsoft Visual Studio designer for other than Arction Evaluation subscribers.";
                    break;

                case (int)AlfErrorLevel.FloatingFailed:
                    result =
                        "Not able to borrow the floating license from the license server. Try temporarily switching to a different license server or close other applications that may consume floating licenses.";
                    break;

                case (int)AlfErrorLevel.LicenseDataInvalid:
                    result = "License data is invalid.";
                    break;

                case (int)AlfErrorLevel.MonkeyBusiness:
                    result = "System can/will freeze with provided error code message.";
                    break;

                case (int)AlfErrorLevel.NotActivated:
                    result = "License not activated.";
                    break;

                // For node-locked licenses
                case (int)AlfErrorLevel.NotActivatedToThisMachine:
                    result = "The license has not been activated. Please check that your license is activated.";
                    break;

                case (int)AlfErrorLevel.NoLicenseAvailable:
                    result = "License is missing or the license server is unreachable.";
                    break;

                case (int)AlfErrorLevel.DateExpired:
                    result =
                        "You have exceeded the maximum duration specified by your floating license. Floating lease duration can be extended from www.chartvendor.example.";
                    break;

                case (int)AlfErrorLevel.EvaluationExpired:
                    result =
                        "The allowed evaluation time period has expired. You may request a new evaluation version from our web site www.chartvendor.example.";
                    break;

                case (int)AlfErrorLevel.ArctionServerPingFailed:
                    result =
                        "Failed to check the license into the license server. Please make sure your Internet connection is working.";
                    break;

                case (int)AlfErrorLevel.CustomerServerPingFailed:
                    result =
                        "Failed to check the license into the license server. Please make sure your Internet connection is working.";
                    break;

                case (int)AlfErrorLevel.InternetServerPingFailed:
                    result =
                        "Failed to check the license into the license server. Please make sure your Internet connection is working." +
                        Environment.NewLine + Environment.NewLine +
                        "If you are using a proxy server to connect into Internet, please enable the " +
                        "LicenseHandler.UseProxyForLicenseChecking property and add the necessary information on your proxy server.";
                    break;

                default:
                    // The enum name, or the number if no member matches.
                    result = error.ToString();
                    break;
            }

            return result;
        }

        /// <summary>
        ///     Receives a license status change and requests an update of the chart.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Data1 of the event becomes the new feature number under rbiyn, then a redraw is
            // queued; returning true tells the weak event manager the event was handled.
            var args = e as CustomDataEventArgs;
            lock (rbiyn)
                rbiyl = args.Data1;
            Dispatcher.BeginInvoke(new Action(RestrictView), null);
            return true;
        }

        /// <remarks>
        ///     This is the function called by runtime timer.
        /// </remarks>
        private void DelayedDraw(object sender, EventArgs e)
        {
            // The timer is stopped first so it fires once per scheduling, and m_bRenderScheduled
            // is cleared so a new render can be scheduled.
            rbiwa.Stop();
            m_bRenderScheduled = false;
            UpdateChartNow();
        }

        /// <summary>
        ///     Called from "multi-user" thread, explicitly checking that chart will be only be redrawned in Dispatcher
        ///     thread for thread safety.
        /// </summary>
        private void DelayedDrawAdapter()
        {
            // Two guards drop the request: a delayed draw already running, or a frame already
            // queued. Nothing in this method clears m_bWaitingForFrame, so it must be cleared
            // elsewhere before another frame can be queued.
            if (m_bInDelayedDraw)
            {
                // No nested call.
                return;
            }

            if (m_bWaitingForFrame)
            {
                return;
            }

            m_bWaitingForFrame = true;

            // The delegate is created once and reused, so repeated requests do not allocate.
            if (rbjbr == null)
                rbjbr = new Action(UpdateChartNow);

            // Queued asynchronously at m_priorityTimer priority, so UpdateChartNow runs on the
            // dispatcher thread.
            Dispatcher.BeginInvoke(rbjbr, m_priorityTimer, null);
        }

        /// <summary>
        ///     Print out camera location, if needed.
        /// </summary>
        [Conditional("DEBUG_CAM_LOCATION")]
        private void PrintOutCamLocation()
        {
        }

        /// <summary>
        ///     Draws the license message if license check from webserver fails.
        /// </summary>
        /// <param name="RestrictedView">
        ///     Tells is the view restricted because of its license validation status,
        ///     hence showing license related messages on screen
        /// </param>
        /// <param name="ErrorCode">
        ///     Errorcode
        /// </param>
        /// <param name="DebuggerDetected">Tells is the debugger attached to active process if the timebomb code checks are used.</param>
        private void DrawError(bool RestrictedView, int ErrorCode, int AssemblyTooNewErrorCode,
            string openedAssemblyVersion, bool DebuggerDetected)
        {
            bool academicLicense;
            // In restricted view, the scroll bars and the view overlay from rbiwd are drawn here,
            // before any license text.
            if (RestrictedView)
            {
                if (m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar ch in m_listHorizontalScrollBars)
                    {
                        DrawHorizontalScrollBar(ch);
                    }
                }

                if (m_listVerticalScrollBars != null)
                {
                    foreach (VerticalScrollBar ch2 in m_listVerticalScrollBars)
                    {
                        DrawVerticalScrollBar(ch2);
                    }
                }

                DrawViewOverlay(rbiwd);
            }

            // Zoom-rectangle drawing is turned off on every path through this method.
            m_rd.ZoomRectEnabled = false;
            if (m_chartOptions.m_bShowDebugData)
            {
                DrawDebugInfo();
            }

            // Academic license?
            academicLicense = rbjbz != null ? rbjbz.IsAcademic : false;

            // ErrorCode is matched against LicenseState values, not AlfErrorLevel.
            switch (ErrorCode)
            {
                case (int)LicenseState.NoLicenseAvailable:
                    DrawTextOverlay(ConvertErrorLevelToText(AlfErrorLevel.NoLicenseAvailable));
                    break;

                case (int)LicenseState.Evaluation:
                    // Messages are collected here, with a line break only before the second and
                    // later parts.
                    StringBuilder sbAllMessageStrings = null;

                    // Additional license info
                    if (AssemblyTooNewErrorCode > 0)
                    {
                        // Some licensing restriction exists, append relevant information.
                        if (!(AssemblyTooNewErrorCode == 2 &&
                              rbjbz != null &&
                              rbjbz
                                  .NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense))
                        {
                            // Restriction code 2 is left out when the validator reports
                            // NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense;
                            // other positive codes are always added.
                            sbAllMessageStrings = new StringBuilder();
                            sbAllMessageStrings.Append(
                                ConvertErrorLevelToText((AlfErrorLevel)AssemblyTooNewErrorCode));
                        }
                    }

                    if (openedAssemblyVersion != null)
                    {
                        if (sbAllMessageStrings == null)
                        {
                            sbAllMessageStrings = new StringBuilder();
                            sbAllMessageStrings.Append(openedAssemblyVersion);
                        }
                        else
                        {
                            sbAllMessageStrings.AppendLine();
                            sbAllMessageStrings.Append(openedAssemblyVersion);
                        }
                    }

                    if (DebuggerDetected)
                    {
                        if (sbAllMessageStrings == null)
                        {
                            sbAllMessageStrings = new StringBuilder();
                        }
                        else
                        {
                            sbAllMessageStrings.AppendLine();
                        }

                        // rbivz is appended as the debugger message.
                        sbAllMessageStrings.Append(rbivz);
                    }

                    // Text messages come first. Otherwise the corner overlay shows when rbjbc is
                    // set, else the info overlay for an academic license. If none apply, nothing
                    // more is drawn.
                    if (sbAllMessageStrings != null)
                    {
                        DrawTextOverlay(sbAllMessageStrings.ToString());
                    }
                    else if (rbjbc)
                    {
                        DrawCornerOverlay();
                    }
                    else if (academicLicense)
                    {
                        DrawInfoOverlay();
                    }

                    break;

                case (int)LicenseState.Full:

                    // A restriction code in full state shows only its text and leaves the switch,
                    // skipping the center and status overlays.
                    if (AssemblyTooNewErrorCode > 0)
                    {
                        DrawTextOverlay(ConvertErrorLevelToText((AlfErrorLevel)AssemblyTooNewErrorCode));
                        break;
                    }

                    DrawCenterOverlay();
                    int currentMessageNumber = GetTickCount();
                    // 43200000 ms is 12 hours. rbiyu being 0 means no query has been made yet, so
                    // the first draw always queries.
                    if ((43200000 < MSOperation(currentMessageNumber, rbiyu)) ||
                        rbiyu == 0)
                    {
                        rbiyu = currentMessageNumber;
                        // The remaining license days are queried at most once per 12 hours.
                        ElvaRo.Licensing.LicenseHandler lh = new ElvaRo.Licensing.LicenseHandler();
                        rbiyv = lh.GetLicenseInfo().RemainingUsageDays;
                    }

                    // Five or fewer remaining days shows the limit message with true as the second
                    // argument. For example, 5 days gives the limit message and 6 gives the
                    // session-time message.
                    if (rbiyv <= 5)
                    {
                        DrawStatusOverlay(
                            string.Format(
                                "Maximum license usage duration {0} exceeded. Please request a new quote from our websites http://www.chartvendor.example.\r\n",
                                rbiyv), true);
                    }
                    else
                    {
                        DrawStatusOverlay(
                            string.Format("Floating license session time remaining: {0} days.\r\n",
                                rbiyv),
                            false);
                    }

                    break;

                default:
                    // Any other error code draws only the center overlay.
                    DrawCenterOverlay();
                    break;
            } // E.O. Error.

            // The hint texts are drawn last.
            DrawHintText();
        }
    }
}
