/*
 * Manages how the chart control renders. It picks the rendering engine (GDI or the original
 * engine), batches changes through nested BeginUpdate/EndUpdate counters, and sends redraws either
 * straight to DrawChartMain or through the dispatcher. It also computes sub-pixel alignment
 * offsets, validates the license, and draws scroll bars, title, licence notices and hints over
 * each frame. A typical path is EndUpdate to DoDrawChart, then either DrawChartDelayed or
 * DrawChart, then DrawChartMain. License events arriving from other threads write the shared error
 * level under _alfErrorLevelLock and queue a redraw on the dispatcher. m_renderingState and the
 * internal update counter are changed under m_renderingStateLock.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Windows.Controls;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using InternalEnums = ElvaRo.Common.InternalEnums;
using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Decides whether GDI should be the active engine and swaps m_rd to match. GDI is chosen
        /// only for XY and round views whose XY render options exist and have GDI rendering set or
        /// m_bTriggerGDIRender raised. Every other view leaves m_bUseGDI false, which brings back a
        /// previously saved engine if there is one.
        /// </summary>
        void CheckGDIEngine()
        {
            m_bUseGDI = false;
            if (this.m_activeView is Views.ViewXY.ViewXY || this.m_activeView is Views.ViewRound.ViewRoundBase)
            {
                if (this.m_renderOptions.m_renderOptionsViewXY != null)
                {
                    this.m_bUseGDI = this.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || this.m_bTriggerGDIRender;
                }
            }

            // The switch to GDI happens only when an engine exists and it is not already GDI. The
            // old engine is kept in m_OrgEngine so it can be restored later, and its device
            // objects and draw data are released first.
            if (this.m_bUseGDI && this.m_rd != this.m_reGDI && this.m_rd != null)
            {
                // The rendering state is saved before freeing and restored after the swap, so the
                // state seen by callers, such as DrawingDisabled inside a BeginUpdate block, is
                // the same after the switch as before it.
                RenderingState renderingState = this.m_renderingState;
                this.FreeDeviceRecreateDirectXObjects(FreeDrawDataReason.EngineChanged);
                this.FreeAllDrawData(true);
                this.m_OrgEngine = this.m_rd;
                this.m_rd = this.m_reGDI;
                // The text-measuring delegate is rebound to the new engine so that text is
                // measured by the same engine that draws it.
                this.UpdateEngineDelegates(null);
                this.m_renderingState = renderingState;
            }
            else
            {
                // A switch back happens only when an engine was saved earlier, so a chart that
                // never used GDI skips this whole branch.
                if (!this.m_bUseGDI && this.m_OrgEngine != null)
                {
                    // If GDI was last pointed at another destination, it is reset to Form. Coming
                    // back from Print also restores the rendering properties first.
                    if (this.m_reGDI.destination != ElvaRo.Common.InternalEnums.Destination.Form)
                    {
                        if (this.m_reGDI.destination == ElvaRo.Common.InternalEnums.Destination.Print)
                        {
                            this.RestoreRenderingProperties();
                        }
                        this.m_reGDI.destination = ElvaRo.Common.InternalEnums.Destination.Form;
                    }
                    // Draw data built while GDI was active is released before the saved engine
                    // takes over again.
                    this.FreeDeviceRecreateDirectXObjects(FreeDrawDataReason.EngineChanged);
                    this.FreeAllDrawData(true);
                    this.m_rd = this.m_OrgEngine;
                    // Clearing m_OrgEngine marks that no swap is pending, so later calls with GDI
                    // off do nothing here.
                    this.m_OrgEngine = null;
                    this.UpdateEngineDelegates(null);
                }
            }
        }

        /// <summary>
        /// Binds m_measureString to the given GDI+ device when one is passed, otherwise to the
        /// current engine. It is set to null when neither exists, so callers must handle a null
        /// delegate.
        /// </summary>
        void UpdateEngineDelegates(RenderDeviceGDIPlus devGDI = null)
        {
            if (devGDI == null && this.m_rd != null)
            {
                this.m_measureString = new delegateMeasureString(this.m_rd.MeasureString);
            }
            else if (devGDI != null)
            {
                this.m_measureString = new delegateMeasureString(devGDI.MeasureString);
            }
            else
            {
                this.m_measureString = null;
            }
        }

        /// <summary>Version information about the product.</summary>
        [Category("Chart")]
        [Description("Version information about the product.")]
        public string Version
        {
            get
            {
                string title, version;
                // The title and version both come from the assembly that ChartTools.GetAssembly
                // resolves for this control.
                ChartTools.GetAssembly(this, out title, out version);
                return string.Format("{0} v.{1} Copyright LanneRen Ltd 2009-2024, \nchartvendor.example", title, version);
            }
        }

        /// <summary>Currently active view object.</summary>
        [Description("Currently active view object.")]
        public Views.ViewBase ActiveViewObject
        {
            get
            {
                return this.m_activeView;
            }
        }

        /// <summary>
        /// Returns the internal nesting count, which includes internal BeginUpdateInternal calls.
        /// GetBeginUpdateCountPublic counts only public BeginUpdate calls.
        /// </summary>
        public int GetBeginUpdateCount()
        {
            return this.m_iBeginEndUpdateCount;
        }

        public int GetBeginUpdateCountPublic()
        {
            return this.m_iBeginEndUpdateCountPublic;
        }

        /// <summary>
        /// Only the internal counter is reset, under the lock. The public counter is left
        /// unchanged, so the long-block warning still follows public calls.
        /// </summary>
        public void ResetBeginUpdateCount()
        {
            lock (m_renderingStateLock)
            {
                m_iBeginEndUpdateCount = 0;
            }
        }

        /// <summary>
        /// The public count is raised after BeginUpdateInternal has run CheckRenderingCondition. On
        /// the first BeginUpdate the public count is still 0, so the stopwatch restarts and the
        /// timing of the block begins at that moment.
        /// </summary>
        public void BeginUpdate()
        {
            this.BeginUpdateInternal();
            this.m_iBeginEndUpdateCountPublic++;
        }

        internal void BeginUpdateInternal()
        {
            lock (this.m_renderingStateLock)
            {
                // Only DrawingEnabled is turned into DrawingDisabled; any other state is left as
                // it is.
                if (this.m_renderingState == RenderingState.DrawingEnabled)
                {
                    this.m_renderingState = RenderingState.DrawingDisabled;
                }
                this.CheckRenderingCondition();
                this.m_iBeginEndUpdateCount++;
            }
        }

        public void EndUpdate()
        {
            // The public count is lowered before the internal end runs CheckRenderingCondition.
            // Closing the last public block therefore sees 0, which restarts the stopwatch and
            // re-arms the warning.
            this.m_iBeginEndUpdateCountPublic--;
            this.EndUpdateInternal();
        }

        internal void EndUpdateInternal(bool enableRepaint = true)
        {
            lock (this.m_renderingStateLock)
            {
                // Every EndUpdate puts DrawingDisabled back to DrawingEnabled, even while the
                // nesting count is still above zero.
                this.m_iBeginEndUpdateCount--;
                if (this.m_renderingState == RenderingState.DrawingDisabled)
                {
                    this.m_renderingState = RenderingState.DrawingEnabled;
                }
            }
            this.CheckRenderingCondition();
            // A negative count means EndUpdate was called more often than BeginUpdate. The
            // exception is thrown after the state has been reset, and the redraw below is then not
            // reached.
            if (this.m_iBeginEndUpdateCount < 0)
            {
                throw new ChartException(this, MessageType.BeginUpdateEndUpdateCallCountMismatch, "EndUpdate() called more often than BeginUpdate()", true);
            }
            // The redraw happens only when no effects are active and the caller allows a repaint.
            // The non-short-circuit & evaluates both operands, which has no side effects here
            // because both are plain values.
            if (this.m_iActiveEffectCount == 0 & enableRepaint)
            {
                this.DoDrawChart();
            }
        }

        /// <summary>
        /// Times how long public BeginUpdate blocks stay open. The check runs only when BeginUpdate
        /// or EndUpdate is called, not on a timer.
        /// </summary>
        private void CheckRenderingCondition()
        {
            if (m_swRenderingGap == null)
            {
                m_swRenderingGap = new Stopwatch();
            }
            //Is the rendering currently blocked
            if (m_iBeginEndUpdateCountPublic == 0)
            {
                //Rendering not blocked - start measuring the gap since last block
                m_swRenderingGap.Restart();
                m_bIsRenderGapWarningEmitted = false;
            }
            else
            {
                //Rendering blocked : check that the blocking has not been going on for too long
                if (!m_bIsRenderGapWarningEmitted)
                {
                    // Example: if m_iMaxRenderingGap were 5000 and a nested BeginUpdate came 6000
                    // ms after the first one, one warning is sent and the flag is set. No further
                    // warning is sent until the public count returns to 0.
                    var elapsedMS = m_swRenderingGap.ElapsedMilliseconds;
                    if (elapsedMS > m_iMaxRenderingGap)
                    {
                        //Delay from last
                        HandleChartMessage(MessageSeverity.Warning, MessageType.BeginUpdateEndUpdateCallCountMismatch, this, string.Format("Unexpectedly long time ({1} ms) from first BeginUpdate detected. This might indicate problem on BeginUpdate / EndUpdate calls. Each BeginUpdate must be closed by EndUpdate. Value of open BeginUpdate calls can be checked for debug purposes by calling GetBeginUpdateCount() method. Currently {0} external BeginUpdate calls are open. This report might will be sent only on first encounter after starting BeginUpdate call.", m_iBeginEndUpdateCountPublic, elapsedMS), null, false, null);

                        m_bIsRenderGapWarningEmitted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Discards the cached title position and the title's stored measurement values, so they
        /// are no longer reused by later drawing.
        /// </summary>
        internal void ResetTitlePosition()
        {
            this.m_titlePosition = null;
            if (this.m_title != null)
            {
                this.m_title.m_rectTextMeasured = RectangleRD.Empty;
                this.m_title.m_fAxisTitleSize = -1f;
            }
        }

        /// <summary>
        /// Draws a fixed diagnostic pattern with the current engine. It is a purple 5x5 outline at
        /// (100,100), followed by rows of translucent 5x5 rectangles placed 10 units apart, each at
        /// a different fractional x offset (0, -0.4, -0.5, -0.6, -0.9) or width (5.2, 5.6).
        /// </summary>
        private void DrawTestPattern()
        {
            var points = new PointFloat[4];
            points[0] = new PointFloat(100, 100);
            points[1] = new PointFloat(100, 105);
            points[2] = new PointFloat(105, 105);
            points[3] = new PointFloat(105, 100);
            // The outline's draw data is built once and reused on later calls through
            // m_ddDrawTestPattern.
            if (this.m_ddDrawTestPattern == null)
            {
                this.m_ddDrawTestPattern = m_rd.MakeLineDrawData(points.ToRenderingType(), false, 1f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), ColorRD.Purple.ToArgb(), LineJointMitering.Mitered, true, false);
            }

            this.m_rd.DrawWithDrawData(this.m_ddDrawTestPattern);

            float yPlus = 110;
            float x = 100;
            m_rd.DrawRect(new RectangleRD(yPlus, x, 5, 5), ColorRD.FromArgb(120, ColorRD.Orange));


            this.m_rd.DrawRect(new RectangleRD(99.5f, yPlus - 0.5f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));

            this.m_rd.DrawRect(new RectangleRD(x + 0.0f, yPlus + 20, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 0.4f, yPlus + 30, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 0.5f, yPlus + 40, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 0.6f, yPlus + 50, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 0.9f, yPlus + 60, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));

            this.m_rd.DrawRect(new RectangleRD(x - 100.0f, yPlus + 70, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 99.9f, yPlus + 80, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 100.0f, yPlus + 90, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));

            this.m_rd.DrawRect(new RectangleRD(x - 100.0f, yPlus + 100, 5.2f, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 100.0f, yPlus + 110, 5.6f, 5), ColorRD.FromArgb(120, ColorRD.Red));

            this.m_rd.DrawRect(new RectangleRD(x - 100.3f, yPlus + 130, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            this.m_rd.DrawRect(new RectangleRD(x - 99.4f, yPlus + 140, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
        }

        /// <summary>
        /// Switch between DirectX and Gdi engine.
        /// </summary>
        public static int GpuUpdateType
        {
            // The property is static and forwards to RenderingEngine11's static value, so a change
            // affects every chart in the process, not just one instance.
            set
            {
                RenderingEngine11.RenderingEngine11.GpuUpdateType = value;
            }
            get
            {
                return RenderingEngine11.RenderingEngine11.GpuUpdateType;
            }
        }

        /// <summary>
        /// Returns false only when a (re)validation is due on the UI thread while the control is
        /// not loaded and not headless. Otherwise it returns true. alfErrorLevel starts as the
        /// cached level and is replaced when validation runs.
        /// </summary>
        private bool CheckLicense(out int alfErrorLevel)
        {
            alfErrorLevel = _iAlfErrorLevel;

            bool newDeploymentKey = false;

            string newDeploymentKeyString = string.Empty;
            // Reading and clearing the changed flag inside the same lock means each new deployment
            // key is consumed by exactly one call.
            lock (DeploymentKeyLock)
            {
                if (HasDeploymentKeyChanged)
                {
                    // use the new deployment key
                    newDeploymentKey = true;
                    newDeploymentKeyString = DeploymentKey;
                    HasDeploymentKeyChanged = false;
                }
            }

            // license handling
            if (m_license == null || newDeploymentKey)
            {
                // wait for control to load
                if (this.Dispatcher.CheckAccess())
                {
                    if (!this.IsLoaded && !m_renderOptions.HeadlessMode)
                    {
                        // Licensing check is bypassed in case control is still not loaded in design mode would cause state which requires restart of Visual Studio
                        return false;
                    }
                }

                byte[] asmData;
                try
                {
                    string title;
                    string version;
                    Assembly asm = ChartTools.GetAssembly(this, out title, out version);

                    Type type = this.GetType();
                    // The resource name is built from the runtime type's namespace. If the
                    // resource is missing, the stream is null, the reader constructor throws, the
                    // catch sets asmData to null, and validation still runs with null data.
                    using (Stream stream = asm.GetManifestResourceStream(type.Namespace + ".Resources.DoNotRemove.plh"))
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            asmData = reader.ReadBytes((int)reader.BaseStream.Length);
                        }
                    }
                }
                catch
                {
                    asmData = null;
                }

                // test license
                string deploymentKey = newDeploymentKeyString;
                // When no new key arrived, the current DeploymentKey property is used. This
                // covers, for example, the first call, when m_license is still null.
                if (newDeploymentKey == false && newDeploymentKeyString == "")
                {
                    deploymentKey = DeploymentKey;
                }

                bool designModeOrServer = this.IsDesignMode();
                // The stored m_license makes later calls skip validation until the key changes.
                // LicenseDeployed is passed in to receive deployment progress.
                m_license = LicenseChecker.Validate(this.GetType(),
                    new LicenseInstance(this, deploymentKey, designModeOrServer),
                    asmData,
                    out alfErrorLevel, out var subscriptionEndDate, ref _featureNumbers, this.LicenseDeployed, false);
                _drawSubscriptionEndedNag = false;
                // The subscription-ended notice is used only in design mode with a past end date.
                // The flag is cleared on every validation first.
                if (IsDesignMode() && subscriptionEndDate < DateTime.Now)
                {
                    _drawSubscriptionEndedNag = true;
                }

                // The cached level is written under the lock because LicenseDeployed, which runs
                // on another thread, also writes it.
                lock (_alfErrorLevelLock)
                {
                    _iAlfErrorLevel = alfErrorLevel;
                }
            }

            return true;
        }

        #region Notification delegate

        /// <summary>
        /// Begin records the start tick and reports a temporary code. End stores the real code and
        /// replaces the cached level only if it still holds that temporary value, so a level set by
        /// other means is kept.
        /// </summary>
        private void LicenseDeployed(DeploymentInfo info)
        {
            // DeploymentInfo is passed from different thread - do not use DrawChart directly

            if (info.Type == DeploymentEventType.Begin)
            {
                m_bWaitingForLicenseUpdate = true;
                m_iLicenseWaitStarted = GetTickCount();

                // report a temporary error code
                _iAlfUpdateErrorLevel = FeatureNumberTraderPro;
            }
            else if (info.Type == DeploymentEventType.End)
            {
                m_bWaitingForLicenseUpdate = false;

                // store the error code
                _iAlfUpdateErrorLevel = info.ErrorCode;
                // The temporary-value check reads the field outside the lock; only the write is
                // locked.
                if (_iAlfErrorLevel == FeatureNumberTraderPro)
                {
                    lock (_alfErrorLevelLock)
                    {
                        _iAlfErrorLevel = info.ErrorCode;
                    }
                }

                // execute a redraw
                this.DoDrawChartAsync();
            }
            else
            {
                // Any other event type throws on the thread that delivered the event.
                throw new ArgumentException("License system reported with an unexpected type.");
            }
        }

        /// <summary>
        /// Queues DoDrawChart on the control's dispatcher at default priority. Without a dispatcher
        /// a warning is sent instead, with a stack trace that skips this method's own frame.
        /// </summary>
        private void DoDrawChartAsync()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.BeginInvoke(new Action(this.DoDrawChart));
            }
            else
            {
                this.HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, "Frame rendering failed", "No dispatcher available for performing async operation", new StackTrace(1, false).ToString(), false, null);
            }
        }


        #endregion

        internal void DoDrawChart()
        {
            // A negative count, which only arises after a mismatched EndUpdate, suppresses drawing
            // completely.
            if (m_iBeginEndUpdateCount >= 0)
            {
                if (this.CurrentChartUpdateType() == ChartUpdateTypes.Async)
                {
                    // Async mode coalesces requests through DrawChartDelayed.
                    this.DrawChartDelayed();
                }
                else
                {
                    if (m_renderOptions is { m_bThreadSafeUpdates: true })
                    {
                        // With thread-safe updates, Invoke blocks the caller until the frame is
                        // drawn on the UI thread. Otherwise DrawChart runs on the caller's own
                        // thread.
                        Dispatcher.Invoke(m_delegateDrawChart, Array.Empty<object>());
                    }
                    else
                    {
                        DrawChart();
                    }
                }
            }
        }

        #region public bool PixelAlignmentOffsetIsFinal()
        /// <summary>
        /// This indicates that the pixel offset does not need to be explicitly calculated.
        /// </summary>
        internal bool PixelAlignmentOffsetIsFinal()
        {
            // Reports the inverse of m_bPixelOffsetRequired.
            return !this.m_bPixelOffsetRequired;
        }
        #endregion

        #region IsPixelAlignmentOn
        /// <summary>
        /// Renderer will adapt itself to the pixel alignment offset and center measures to the middle of a pixel.
        /// </summary>
        internal bool IsPixelAlignmentOn()
        {
            // Pixel alignment is reported as on in every case.
            return true;
        }
        #endregion

        #region PixelAlignmentOffset
        /// <summary>
        /// Pixel alignment offset. This can be used to shift points and regions on x and y axis so that their offsets
        /// from pixel grid are zero at rendering stage independently of the panel size and scrollbar position.
        /// Usage of this function will benefit straight lines with 1 pixel width. This will not benefit
        /// antialiased line or filled areas.
        /// </summary>
        public PointFloat PixelAlignmentOffset()
        {
            // Returns the stored offset without recalculating it; CalculatePixelAlignmentOffset
            // does not write this field.
            return this.m_pfPixelAlignmentOffset.ToPointFloat();
        }
        #endregion

        #region CalculatePixelAlignmentOffset()
        /// <summary>
        /// Calculate the offset that is needed to compensate for windows forms rounding to make use of pixel alignment.
        /// </summary>
        /// <returns>Point(Float.Nan, Float.NaN) if no layout has been performed (or container is not root level window).
        /// Otherwise result will be the offset that is required to compensate for pixel measures window forms uses.</returns>
        public PointFloat CalculatePixelAlignmentOffset(bool ReparseParent = true)
        {
            // find the Visual root first

            Visual visObj;

            // The canvas is measured when it is the control's Content; otherwise the control
            // itself is measured.
            if (this.m_canvas != null && this.m_canvas == Content)
            {
                visObj = this.m_canvas;
            }
            else
            {
                visObj = this;
            }

            Visual visThis = visObj;

            // Walks the parents up to the topmost Visual and caches it. Passing false reuses the
            // cached root when one exists.
            if (ReparseParent || this.m_VisualRoot == null)
            {

                // go up the parents
                Visual visParent = visThis;
                while ((visParent = VisualTreeHelper.GetParent(visParent) as Visual) != null)
                {
                    visThis = visParent;
                }

                // save it
                this.m_VisualRoot = visThis;
            }

            // no layouting - can happen within constructor phase
            if (this.m_VisualRoot == visObj || this.m_VisualRoot == null)
            {
                return new PointFloat(float.NaN, float.NaN);
            }

            // try to find the transform
            Transform trans = visObj.TransformToAncestor(this.m_VisualRoot) as Transform;

            Matrix matrix = trans.Value;

            // The translation is scaled by the DPI coefficients to device pixels, and % 1f keeps
            // only the fraction, whose sign follows the offset. For example, OffsetX 10.25 with
            // coefficient 1.5 gives 15.375, which becomes 0.375; -2.5 with coefficient 1 gives
            // -0.5.
            PointFloat result =
                new PointFloat(
                    (float)matrix.OffsetX * this.m_fDPIXCoeff % 1f,
                    (float)matrix.OffsetY * this.m_fDPIYCoeff % 1f);
            return result;
        }
        #endregion
        #region IsPixelAlignmentOK()
        /// <summary>
        /// Use this to check that everything is OK.
        /// </summary>
        public bool IsPixelAlignmentOK()
        {
            PointFloat pf = CalculatePixelAlignmentOffset();

            // Both fractions must be within 0.0001 of zero. A NaN result fails both comparisons,
            // so a chart with no layout reports false.
            return Math.Abs(pf.X) < 0.0001 && Math.Abs(pf.Y) < 0.0001;
        }
        #endregion

        /// <summary>
        /// The timer is stopped first so each request fires once, and the waiting flag is cleared
        /// before DrawChartMain runs.
        /// </summary>
        private void DrawChartFromDealayedSystem(object sender, EventArgs e)
        {
            this.m_tDrawTimer.Stop();
            this.m_bWaitingForRefresh = false;
            this.DrawChartMain();
        }

        #region DrawChart()
        internal void DrawChart()
        {
            this.DrawChartMain();
        }
        #endregion

        #region DrawChartMain
        /// <summary>
        /// The Conditional attribute removes calls to this method unless DEBUG_CAM_LOCATION is
        /// defined, and the body is empty anyway.
        /// </summary>
        [Conditional("DEBUG_CAM_LOCATION")]
        private void ProduceDebugCameraImage()
        {
        }
        #endregion
        #region RenderCommonFinalObjects()
        /// <summary>
        /// Draws scroll bars and the title only when licenseOk is true. The zoom rectangle is
        /// switched off, and debug data, licence notices and hint texts are drawn in every case.
        /// </summary>
        private void RenderCommonFinalObjects(bool licenseOk, int licenseStatus, int alfErrorLevel, string licenseFeatureError, bool frameRateLicenseLimited)
        {

            // draw the chart if license was ok
            if (licenseOk)
            {
                if (this.m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar scroll in this.m_listHorizontalScrollBars)
                    {
                        this.DrawScrollBar(scroll);
                    }
                }
                if (this.m_listVerticalScrollBars != null)
                {
                    foreach (VerticalScrollBar scroll in this.m_listVerticalScrollBars)
                    {
                        this.DrawVerticalScrollBar(scroll);
                    }
                }

                this.DrawTitle(this.m_activeView);
            }

            this.m_rd.ZoomRectEnabled = false;

            if (this.m_chartOptions.m_bShowDebugData)
            {
                this.DrawDebugData();
            }

            bool academicLicense = (this.m_license != null) ? (this.m_license.IsAcademic) : (false);

            // NoLicense shows a fixed message. ValidLicense may combine several messages.
            // Evaluation shows an error or trial notices. Any other status falls back to the
            // evaluation notice.
            switch (licenseStatus)
            {
                case (int)LicenseStatus.NoLicense:
                    this.DrawLicensingNag(AlfErrorMessageToString(AlfErrorLevel.NoLicenseAvailable));
                    break;

                case (int)LicenseStatus.ValidLicense:

                    StringBuilder strbld = null;

                    if (alfErrorLevel > 0)
                    {
                        // A Debugger level is hidden only when a license exists and allows it;
                        // every other positive level is shown.
                        if (alfErrorLevel != (int)AlfErrorLevel.Debugger ||
                           (this.m_license == null ||
                            !this.m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense))
                        {
                            strbld = new StringBuilder();
                            strbld.Append(AlfErrorMessageToString((AlfErrorLevel)alfErrorLevel));
                        }
                    }

                    // Messages are joined with line breaks. For example, an error level plus a
                    // frame-rate limit produces two lines in one notice.
                    if (licenseFeatureError != null)
                    {
                        if (strbld == null)
                        {
                            strbld = new StringBuilder();
                            strbld.Append(licenseFeatureError);
                        }
                        else
                        {
                            strbld.AppendLine();
                            strbld.Append(licenseFeatureError);
                        }
                    }

                    if (frameRateLicenseLimited)
                    {
                        if (strbld == null)
                        {
                            strbld = new StringBuilder();
                        }
                        else
                        {
                            strbld.AppendLine();
                        }
                        strbld.Append(LightningChart.m_strLimitedFrameRate);
                    }

                    // At most one notice is drawn, in this order of priority: combined message,
                    // subscription ended, then academic.
                    if (strbld != null)
                    {
                        //if any of the above is drawn
                        this.DrawLicensingNag(strbld.ToString());
                    }
                    else if (this._drawSubscriptionEndedNag)
                    {
                        this.DrawSubscriptionEndedNag();
                    }
                    else if (academicLicense)
                    {
                        this.DrawAcademicNag();
                    }

                    break;

                case (int)LicenseStatus.LicensedToEvaluation:
                    // An evaluation license with an error level shows the error text instead of
                    // the trial notices.
                    if (alfErrorLevel > 0)
                    {
                        // show license information for any error level
                        this.DrawLicensingNag(AlfErrorMessageToString((AlfErrorLevel)alfErrorLevel));
                    }
                    else
                    {
                        this.DrawEvaluationNag();

                        // query evaluation license remaining time every 12 hours to reduce DLL calls
                        int iTickCount = GetTickCount();

                        // 3,600,000 ms is one hour. A stored tick of 0 means the remaining days
                        // were never read, which forces the first read.
                        if (3600000 * 12 < TickDifference(iTickCount, this.m_iLastTickCountForEvalLicense) ||
                            this.m_iLastTickCountForEvalLicense == 0)
                        {
                            this.m_iLastTickCountForEvalLicense = iTickCount;
                            ElvaRo.Licensing.LicenseHandler lh = new LicenseHandler();
                            m_iLastRemainingUsageDaysForEvalLicense = lh.GetLicenseInfo().RemainingUsageDays;
                        }

                        // Five days or fewer uses the urgent text with true; for example, 5 is
                        // urgent and 6 is plain.
                        if (this.m_iLastRemainingUsageDaysForEvalLicense <= 5)
                        {
                            this.DrawTrialAllmostOverNag(
                                String.Format("Trial expiring in {0} days. Please click this or go to https://portal.chartvendor.example/ to get a license.", this.m_iLastRemainingUsageDaysForEvalLicense)
                                , true);
                        }
                        else
                        {
                            this.DrawTrialAllmostOverNag(
                                String.Format("Trial period left {0} days. Please click this or contact LanneRen tech support if you have any question.", this.m_iLastRemainingUsageDaysForEvalLicense)
                                , false);
                        }
                    }

                    break;

                default:
                    this.DrawEvaluationNag();
                    break;
            }

            // Hint texts are drawn last, after the notices.
            this.DrawHintTexts();
        }

        /// <summary>
        /// Maps known levels to fixed texts. Any other value falls back to Enum.ToString, which
        /// gives the member name, or the number for an undefined value.
        /// </summary>
        private static string AlfErrorMessageToString(AlfErrorLevel errorLevel)
        {
            if (errorLevel == AlfErrorLevel.AssemblyTooNew)
            {
                return "Assemblies are too new for the subscription. Renew your subscription.";
            }
            if (errorLevel == AlfErrorLevel.Debugger)
            {
                return "Development license is required to use product from Visual Studio.";
            }
            if (errorLevel == AlfErrorLevel.Deactivated)
            {
                return "License has been deactivated.";
            }
            if (errorLevel == AlfErrorLevel.Designer)
            {
                return "Deployment key doesn't allow Visual Studio designer use.";
            }
            if (errorLevel == AlfErrorLevel.FloatingFailed)
            {
                return
                    "Concurrent users limit in your floating license has been exceeded.\nWait until license becomes available.\nContact LanneRen Sales to obtain higher concurrent users limit.";
            }
            if (errorLevel == AlfErrorLevel.LicenseDataInvalid)
            {
                return "Invalid license data.";
            }
            if (errorLevel == AlfErrorLevel.MonkeyBusiness)
            {
                return "Unexpected license error 1 MB.";
            }
            if (errorLevel == AlfErrorLevel.NotActivated)
            {
                return "License has not been activated.";
            }
            if (errorLevel == AlfErrorLevel.NotActivatedToThisMachine)
            {
                return "License has not been activated for this machine.";
            }
            if (errorLevel == AlfErrorLevel.NoLicenseAvailable)
            {
                return "No valid license available.";
            }
            if (errorLevel == AlfErrorLevel.DateExpired)
            {
                return "License has expired.";
            }
            if (errorLevel == AlfErrorLevel.EvaluationExpired)
            {
                return "Trial period has expired. Visit https://www.chartvendor.example/net-charts/ for a commercial license.";
            }
            if (errorLevel == AlfErrorLevel.ArctionServerPingFailed)
            {
                return "Could not reach the license service. Contact LanneRen support.";
            }
            if (errorLevel == AlfErrorLevel.CustomerServerPingFailed)
            {
                return "Could not reach the license service.";
            }
            if (errorLevel == AlfErrorLevel.InternetServerPingFailed)
            {
                return "Could not reach the license service." + Environment.NewLine + Environment.NewLine +
                       "Check your Internet connection.";
            }
            return errorLevel.ToString();
        }
        #endregion

        #region IWeakEventListener Members

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CustomDataEventArgs args;
            args = e as CustomDataEventArgs;

            lock (_alfErrorLevelLock)
            {
                // Data1 of the event arguments becomes the cached error level, written under the
                // same lock as the other writers.
                _iAlfErrorLevel = args.Data1;
            }

            // The redraw is queued rather than run, and returning true tells the weak event
            // manager that the event was handled.
            this.Dispatcher.BeginInvoke(new Action(() => this.DoDrawChart()));
            return true;
        }

        #endregion

        #region DrawChartDelayed()
        /// <summary>
        /// Draw dhart in delayed mode.
        /// </summary>
        private void DrawChartDelayed()
        {
            // A request made while a delayed draw is in progress is dropped.
            if (m_bInDelayedDraw)
            {
                return;
            }

            if (m_bWaitingForFrame)
            {
                return;
            }

            // The flag is set before queuing, so repeated requests before the frame runs collapse
            // into one dispatcher call.
            m_bWaitingForFrame = true;


            if (m_ActionDrawChart == null)
            {
                // The delegate is created once and reused for every queued frame.
                m_ActionDrawChart = DrawChartMain;
            }

            // The frame is queued at m_priorityTimer priority with no arguments.
            this.Dispatcher.BeginInvoke(m_ActionDrawChart, m_priorityTimer, ((object[])null));
        }
        #endregion
    }
}
