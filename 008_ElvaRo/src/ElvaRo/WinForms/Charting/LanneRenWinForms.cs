/*
 * Runs license validation for the chart control and turns the result into redraw requests and
 * on-chart notices. CheckLicense takes and clears any pending deployment key change under
 * DeploymentKeyLock. It validates again only when no license object is cached in lmthp or the key
 * changed, and it publishes the result code to lmteb under the lmted lock. Deployment and
 * custom-data callbacks can arrive on worker threads; they update that code and post
 * CheckNonActivatedHandling to the UI thread, which redraws either asynchronously or
 * synchronously. UpdateCachedFrame turns the license values it is passed into notices, using
 * getFailStringFromAE for the message text.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Security.Permissions;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Concurrent;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Major Rendering

        #endregion

        #region Rendering Thread Related

        /// <summary>
        /// Static, so a value set through any chart applies to every chart in the process; it reads
        /// and writes RenderingEngine11.GpuUpdateType directly.
        /// </summary>
        public static int GpuUpdateType
        {
            get { return ElvaRo.RenderingEngine11.RenderingEngine11.GpuUpdateType; }
            set { ElvaRo.RenderingEngine11.RenderingEngine11.GpuUpdateType = value;  }
        }

        #endregion

        #region License

        /// <summary>
        /// The result is always true. lastLicResult starts as the stored lmteb and is replaced by
        /// Validate's output only when validation actually runs.
        /// </summary>
        private bool CheckLicense(out int lastLicResult)
        {
            lastLicResult = lmteb;
            bool deploymentKeyChangedScan = false;
            string deploymentKeyValueScan = string.Empty;
            object lockObject = DeploymentKeyLock;
            bool lockTaken = false;
            try
            {
                // Reading and clearing HasDeploymentKeyChanged inside one locked step means each
                // key change is taken exactly once. A change made after the lock is released sets
                // the flag again, and the next call picks it up.
                Monitor.Enter(lockObject, ref lockTaken);
                if (HasDeploymentKeyChanged)
                {
                    deploymentKeyChangedScan = true;
                    deploymentKeyValueScan = DeploymentKey;
                    HasDeploymentKeyChanged = false;
                }
            }
            finally
            {
                if (lockTaken) { Monitor.Exit(lockObject); }
            }

            // Validation runs only on the first call, or after a key change; otherwise the cached
            // lmthp and stored result are kept.
            if (lmthp == null || deploymentKeyChangedScan)
            {
                #region License Checking

                byte[] customData;
                DateTime dateEvalEnds;
                try
                {
                    string fileName, failReason;
                    Assembly executingAssembly = ChartTools.GetAssemblyInfo(this, out fileName, out failReason);
                    Type type = GetType();
                    // The resource name is the runtime type's namespace plus ".ch.licx". If the
                    // resource is absent the stream is null, the BinaryReader constructor throws,
                    // and the catch below leaves customData null.
                    using (Stream stream = executingAssembly.GetManifestResourceStream(type.Namespace + ".ch.licx"))
                    {
                        using (BinaryReader rdr = new BinaryReader(stream))
                        {
                            customData = rdr.ReadBytes((int)rdr.BaseStream.Length);
                        }
                    }
                }
                catch
                {
                    // Any failure while finding or reading the embedded data still lets validation
                    // proceed, with null custom data.
                    customData = null;
                }

                string deploymentKeyValueToUse = deploymentKeyValueScan;
                // When no change was taken and the snapshot is empty, the current DeploymentKey is
                // read instead, outside the lock. When a change to an empty key was taken, the
                // empty value is used as it is.
                if (!deploymentKeyChangedScan && deploymentKeyValueScan == "")
                {
                    deploymentKeyValueToUse = DeploymentKey;
                }
                bool deploymentEnabled = IsDesignMode();
                lmthp = ElvaRo.Licensing.LicenseChecker.Validate(GetType(), new ElvaRo.Licensing.LicenseInstance(this, deploymentKeyValueToUse, deploymentEnabled), customData, out lastLicResult, out dateEvalEnds, ref _featureNumbers, new ElvaRo.Licensing.DeploymentHandler(OnLicenseManagerDeploymentUpdate), false);

                lmtgr = false;
                // lmtgr is set only in design mode when the evaluation end date from Validate is
                // earlier than the local time now. UpdateCachedFrame later uses it to choose the
                // license notice.
                if (IsDesignMode() && dateEvalEnds < System.DateTime.Now)
                {
                    lmtgr = true;
                }

                // The result is written under lmted, the same lock the callbacks use when they
                // overwrite lmteb.
                lockObject = lmted;
                lockTaken = false;
                try
                {
                    Monitor.Enter(lockObject, ref lockTaken);
                    lmteb = lastLicResult;
                }
                finally
                {
                    if (lockTaken) { Monitor.Exit(lockObject); }
                }

                #endregion
            }

            return true;
        }

        /// <summary>
        /// Only Activated and NotActivated are handled; any other event type throws
        /// ArgumentException. On NotActivated, lmteb is replaced by the error code only if it
        /// currently equals FeatureNumberTraderPro, so other stored results are kept.
        /// </summary>
        private void OnLicenseManagerDeploymentUpdate(ElvaRo.Licensing.DeploymentInfo info)
        {
            if (info.Type == ElvaRo.Licensing.DeploymentEventType.Activated)
            {
                lmtee = true;

                // Activation records the ibihj value in m_iLicenseWaitStarted and stores
                // FeatureNumberTraderPro in lmtec.
                m_iLicenseWaitStarted = ibihj();
                lmtec = FeatureNumberTraderPro;
            }
            else if (info.Type == ElvaRo.Licensing.DeploymentEventType.NotActivated)
            {
                lmtee = false;

                lmtec = info.ErrorCode;

                if (lmteb == FeatureNumberTraderPro)
                {
                    lock (lmted)
                    {
                        lmteb = info.ErrorCode;
                    }
                }

                // The redraw handling is posted to the UI thread rather than run here, because
                // this callback may run on a worker thread.
                TriggerNonActivatedHandlingCall();
            }
            else
            {
                throw new ArgumentException("LicenseManagerDeploymentEventType: type not supported");
            }

        }

        /// <summary>
        /// Thread safety: This may be called in worker thread.
        /// </summary>
        private void TriggerNonActivatedHandlingCall()
        {
            // BeginInvoke needs a created window handle, so nothing is posted while the control is
            // disposed or before its handle exists.
            if (this != null && !this.IsDisposed && this.IsHandleCreated)
            {
                BeginInvoke(new Action(CheckNonActivatedHandling));
            }
        }

        internal void CheckNonActivatedHandling()
        {
            // Nothing happens while lmtgx is negative. Async update type queues a redraw through
            // DoPlaceBeginInvoke. Otherwise it blocks on Invoke of lmtcf when thread-safe updates
            // are on, or calls ibihh directly; either path runs only once the control is Created.
            if (lmtgx >= 0)
            {
                ChartUpdateTypes cut = UpdateChartUpdateType();
                if (cut == ChartUpdateTypes.Async)
                {
                    DoPlaceBeginInvoke();
                }
                else
                {
                    if (m_renderOptions.m_bThreadSafeUpdates && this.Created)
                    {
                        this.Invoke(lmtcf);

                    }
                    else
                    {
                        if (this.Created)
                        {
                            ibihh();
                        }
                    }
                }
            }
        }

        // GetUpdateType (CurrentChartUpdateType), under the name CheckNonActivatedHandling calls.
        private ChartUpdateTypes UpdateChartUpdateType()
        {
            // Options that are not yet set count as Sync.
            if (m_renderOptions == null)
                return ChartUpdateTypes.Sync;

            return m_renderOptions.UpdateType;
        }

        /// <summary>
        /// Levels not listed fall back to the enum's ToString text, which is the number for an
        /// undefined value. InternetServerPingFailed reuses the CustomerServerPingFailed text and
        /// adds a blank line and a connection hint.
        /// </summary>
        private static string getFailStringFromAE(AlfErrorLevel alfError)
        {
            if (alfError == AlfErrorLevel.AssemblyTooNew)
            {
                return "Warning: License information could not be correctly read! (NEW ASSEMBLY; E72)";
            }
            else if (alfError == AlfErrorLevel.Debugger)
            {
                return "Error: Debugger presence detected. Usage not allowed with current license! (rE52)";
            }
            else if (alfError == AlfErrorLevel.Deactivated)
            {
                return "Warning: License has been deactivated. No further usage allowed (E75)";
            }
            else if (alfError == AlfErrorLevel.Designer)
            {
                return "Error: Running IDE detected. Usage not allowed with current license! (rE55)";
            }
            else if (alfError == AlfErrorLevel.FloatingFailed)
            {
                return "Error: License information could not be reported; internet connection failed";
            }
            else if (alfError == AlfErrorLevel.LicenseDataInvalid)
            {
                return "Error: License information could not be correctly read! (E73)";
            }
            else if (alfError == AlfErrorLevel.MonkeyBusiness)
            {
                return "Error: License information could not be correctly read! (E71)";
            }
            else if (alfError == AlfErrorLevel.NotActivated)
            {
                return "Warning: License has never been activated! No usage allowed (E76)";
            }
            else if (alfError == AlfErrorLevel.NotActivatedToThisMachine)
            {
                return "Error: Program is not activated to this machine! No usage allowed (E77)";
            }
            else if (alfError == AlfErrorLevel.NoLicenseAvailable)
            {
                return "Error: License is not available! No usage allowed (E74)";
            }
            else if (alfError == AlfErrorLevel.DateExpired)
            {
                return "Warning: Evaluation date has expired (E79)";
            }
            else if (alfError == AlfErrorLevel.EvaluationExpired)
            {
                return "Warning: Evaluation amount has been used (E78)";
            }
            else if (alfError == AlfErrorLevel.ArctionServerPingFailed)
            {
                return "Warning: Cannot reach ip2Lease servers. Automatic license verification fail-over triggered (E89)";
            }
            else if (alfError == AlfErrorLevel.CustomerServerPingFailed)
            {
                return "Warning: Cannot reach ip2Lease customer connected servers. Automatic license verification fail-over triggered (E88)";
            }
            else if (alfError == AlfErrorLevel.InternetServerPingFailed)
            {
                return "Warning: Cannot reach ip2Lease customer connected servers. Automatic license verification fail-over triggered (E88)" + Environment.NewLine + Environment.NewLine + "Please check the internet connection.";
            }
            else
            {
                return alfError.ToString();
            }

        }

        private void OnLicenseManagerCustomDataReceived(object sender, ElvaRo.Licensing.CustomDataEventArgs e)
        {
            lock (lmted)
            {
                // Data1 becomes the new result code, written under the same lock that CheckLicense
                // uses.
                lmteb = e.Data1;
            }

            // License acquisition result which happens in worker thread (LicenseManager delegate thread).
            BeginInvoke(new Action(CheckNonActivatedHandling));
        }

        private void OnLicenseServerPingStarted(object sender, System.EventArgs e)
        {
            // The redraw is requested synchronously through ibihh, after lmtbp is stopped and
            // lmtfn is cleared.
            lmtbp.Stop();
            lmtfn = false;
            ibihh();
        }

        private void DoPlaceBeginInvoke()
        {
            // m_bInDelayedDraw is true only while DoEvents below is pumping messages, so a nested
            // call from a message handled there returns at once. m_bWaitingForFrame is not cleared
            // in this method, so repeated calls queue at most one ibihh until something resets the
            // flag.
            if (m_bInDelayedDraw) { return; }
            if (m_bWaitingForFrame) { return; }

            m_bWaitingForFrame = true;

            // The delegate is created once and reused for every later post.
            if (lmthh == null)
            {
                lmthh = new Action(ibihh);
            }

            // Reading Handle creates the window handle if it does not exist yet, so this check
            // normally passes.
            if (System.IntPtr.Zero != this.Handle)
            {
                m_bInDelayedDraw = true;
                System.Windows.Forms.Application.DoEvents();
                this.BeginInvoke(lmthh);
                m_bInDelayedDraw = false;
            }
        }

        #endregion

        /// <summary>
        /// With cacheResetNeeded, all scroll bars and the title are drawn again first.
        /// Zoom-rectangle drawing is then turned off and the optional debug overlay is drawn. After
        /// that, lic picks the notices: 0 gives the no-license message, 1 builds a combined
        /// message, 2 gives a feature error or the remaining-days notice, and any other value only
        /// the memory usage notice. ibiil runs after every branch.
        /// </summary>
        private void UpdateCachedFrame(bool cacheResetNeeded, int lic, int licfeat, string extraMessage, bool oldVersionNotice)
        {
            if (cacheResetNeeded)
            {
                if (m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar scrollbar in m_listHorizontalScrollBars)
                    {
                        RenderHorizontalScrollBar(scrollbar);
                    }
                }
                if (m_listVerticalScrollBars != null)
                {
                    foreach (VerticalScrollBar scrollbar in m_listVerticalScrollBars)
                    {
                        RenderVerticalScrollBar(scrollbar);
                    }
                }
                DrawChartTitle(lmtbt);
            }

            m_rd.ZoomRectEnabled = false;

            if (m_chartOptions.m_bShowDebugData)
            {
                DrawDebugOverlay();
            }

            bool isAcademicLmKey = (lmthp != null && lmthp.IsAcademic);

            switch (lic)
            {
                case 0:
                    AddPointValueTipToCollection(getFailStringFromAE(AlfErrorLevel.NoLicenseAvailable));
                    break;
                case 1:
                    System.Text.StringBuilder strValue = null;
                    if (licfeat > 0)
                    {
                        // Text from licfeat is skipped only when licfeat is 2 and lmthp has
                        // NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense set.
                        // Example: licfeat 2 with that flag, extraMessage "X" and no old-version
                        // notice gives just "X". The parts are joined by line breaks in this
                        // order: error, extraMessage, then m_strLimitedFrameRate.
                        if (licfeat != 2 || lmthp == null || !lmthp.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                        {
                            strValue = new System.Text.StringBuilder();
                            strValue.Append(getFailStringFromAE((AlfErrorLevel)licfeat));
                        }
                    }
                    if (extraMessage != null)
                    {
                        if (strValue == null)
                        {
                            strValue = new System.Text.StringBuilder();
                            strValue.Append(extraMessage);
                        }
                        else
                        {
                            strValue.AppendLine();
                            strValue.Append(extraMessage);
                        }
                    }
                    if (oldVersionNotice)
                    {
                        if (strValue == null) {  strValue = new System.Text.StringBuilder();  }
                        else { strValue.AppendLine(); }
                        strValue.Append(m_strLimitedFrameRate);
                    }
                    if (strValue != null)
                    {
                        AddPointValueTipToCollection(strValue.ToString());
                    }
                    else
                    {
                        // The fallback notices appear only when no text was built: the license
                        // notice if lmtgr is set, otherwise the academic notice if the key is
                        // academic, otherwise nothing.
                        if (lmtgr)
                        {
                            AddLicenseNoticeToCollection();
                        }
                        else
                        {
                            if (isAcademicLmKey)
                            {
                                AddPrerelease3DSupportNoticeToCollection();
                            }
                        }
                    }
                    break;
                case 2:
                    if (licfeat > 0)
                    {
                        AddPointValueTipToCollection(getFailStringFromAE((AlfErrorLevel)licfeat));
                    }
                    else
                    {
                        AddMemoryUsageNoticeToCollection();
                        int nowmillis = ibihj();

                        // lmtel is fetched from a new LicenseHandler only when lmtek is still 0 or
                        // ibihk(nowmillis, lmtek) exceeds 43200000. Between refreshes the cached
                        // lmtel is shown.
                        if (43200000 < ibihk(nowmillis, lmtek) || lmtek == 0)
                        {
                            lmtek = nowmillis;
                            ElvaRo.Licensing.LicenseHandler licenseHandler = new ElvaRo.Licensing.LicenseHandler();
                            lmtel = licenseHandler.GetLicenseInfo().RemainingUsageDays;
                        }

                        // Five days or fewer switches to the reminder, passed with true; for
                        // example, lmtel 3 gives "Reminder: License will expire in 3 days!".
                        if (lmtel <= 5)
                        {
                            AddStatisticsOverlayToCollection(string.Format("Reminder: License will expire in {0} days!", lmtel), true);
                        }
                        else
                        {
                            AddStatisticsOverlayToCollection(string.Format("This application is created using non-activated Trader Pro version and will expire in {0} days.", lmtel), false);
                        }
                    }
                    break;
                default:
                AddMemoryUsageNoticeToCollection();
                break;
            }
            ibiil();
        }

        internal int GetScaledPadding()
        {
            // The cast truncates toward zero. For example, lmtfy 1.5 gives 6, and lmtfy 1.3 gives
            // 5.2, which becomes 5.
            return (int)(4f * lmtfy);
        }
    }
}
