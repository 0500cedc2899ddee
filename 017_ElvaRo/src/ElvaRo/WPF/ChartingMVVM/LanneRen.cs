/*
 * Decides when the chart control redraws and which licensing notice it shows. EndUpdateInternal
 * closes an update block: it can throw on a mismatched call count, runs a stall watchdog, and then
 * calls RenderForced. RenderForced chooses between a coalesced dispatcher post, a synchronous
 * dispatcher invoke and a direct render. IsPredefinedLicenseTypeOK validates the license from an
 * embedded resource and the deployment key. Deployment callbacks and weak events update the error
 * code under the mtusm lock, and InitChart turns that code into on-chart text through
 * GetItemMessageByErrorLevel. The file also measures the control's fractional pixel offset against
 * the root of its visual tree.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Reflection;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Threading;

	using ElvaRo.Licensing;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;
	using ElvaRo.WPF.ChartingMVVM.Titles;
	using ElvaRo.WPF.ChartingMVVM.Views;

	public sealed partial class LanneRen : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode, ElvaRo.WPF.ChartingMVVM.IChartNodeInt, IDisposable
	{
        #region Common part

        internal void EndUpdateInternal(bool needDraw = true)
        {
            lock (mtutv)
            {
                // The counter is decremented under mtutv, and a pending Sync_queued state is
                // settled to Sync in the same critical section. The watchdog and the mismatch
                // check therefore see the decremented value. For example, one surplus call moves
                // the count from 0 to -1, the watchdog runs, and then the exception is thrown.
                mtuvg--;
                if (mtutu == ChartUpdateState.Sync_queued)
                {
                    mtutu = ChartUpdateState.Sync;
                }
            }
            CheckForReducedBeginEndUpdateCount();

            if (mtuvg < 0)
                throw new ChartException(this, MessageType.BeginUpdateEndUpdateCallCountMismatch, BeginUpdateEndUpdateCallCountMismatch, true);

            // The non-short-circuit & evaluates both operands, so the redraw happens only when
            // mtuqz is zero and the caller did not pass needDraw false.
            if (mtuqz == 0 & needDraw)
            {
                RenderForced();
            }
        }

        private void TestRenderingWarnings()
        {
            PointFloat[] points = new PointFloat[4];
            points[0] = new PointFloat(100f, 100f);
            points[1] = new PointFloat(100f, 105f);
            points[2] = new PointFloat(105f, 105f);
            points[3] = new PointFloat(105f, 100f);

            // The purple screen region is built only once and cached in mtuqn; later calls just
            // redraw it.
            if (mtuqn == null)
            {
                mtuqn = m_rd.CreateScreenRegion(points, false, 1f, ScreenRegionDefaults.FillOpacity, 1, ScreenRegionSmoothing.None, ColorRD.Purple.ToArgb(), ScreenRegionBorder.Solid, true, false, true);
            }
            m_rd.DrawScreenImage(mtuqn);


            float sizeW = 110;
            float sizeH = 100;
            // Half-transparent (alpha 120) 5-by-5 rectangles are drawn in a column. Their first
            // argument varies by fractions of a unit, such as 99.5, 99.6 and 99.4, and their width
            // varies in two cases, such as 5.2 and 5.6.
            m_rd.FillRectangle(new RectangleRD(sizeW, sizeH, 5, 5), ColorRD.FromArgb(120, ColorRD.Orange));
            m_rd.FillRectangle(new RectangleRD(99.5f, 109.5f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(100f, 130f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD( 99.6f, 140f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(99.5f, 150f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(99.4f, 160f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(99.1f, 170f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(0f, 180f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(0.1f, 190f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(0f, 200f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(0f, 210f, 5.2f, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(0f, 220f, 5.6f, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(-0.3f, 240f, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
            m_rd.FillRectangle(new RectangleRD(0.6f, 250, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
        }

        public static int GpuUpdateType
        {
            // Static, so reading or writing it affects the shared
            // EngineIndependentCachingDataStore setting for every chart instance.
            get { return EngineIndependentCachingDataStore.UpdateType; }
            set { EngineIndependentCachingDataStore.UpdateType = value; }
        }

		bool IsPredefinedLicenseTypeOK(out int iLicenseErrorCode)
		{
			// Without revalidation, the caller receives the last cached error code.
			iLicenseErrorCode = mtusk;
			bool bCallSetLicenseInformation = false;
			string sDeploymentKey = string.Empty;
			lock (DeploymentKeyLock)
			{
				// The changed flag is read and cleared inside the same lock, so only one caller
				// takes up a given key change.
				if (HasDeploymentKeyChanged)
				{
					bCallSetLicenseInformation = true;
					sDeploymentKey = DeploymentKey;
					HasDeploymentKeyChanged = false;
				}
			}
			if (mtuvy == null || bCallSetLicenseInformation)
			{
				// On the UI thread, a control that is neither loaded nor headless defers
				// validation by returning false, and the out code keeps the cached value.
				if (Dispatcher.CheckAccess() && !IsLoaded && !m_renderOptions.HeadlessMode)
				{
					return false;
				}

				byte[] baLicenseBinary;
				try
				{
					string sAssemblyName = null;
					string sAssemblyFilePath = null;
					Assembly assemblyThis = ChartTools.GetExecutingAssembly(this, out sAssemblyName, out sAssemblyFilePath);
					Type objType = GetType();
					// The license blob is the manifest resource named by this type's namespace
					// followed by PBKX.License. Any failure while reading it leaves the bytes
					// null, and the null is passed on to the validator.
					using (System.IO.Stream ionetStream = assemblyThis.GetManifestResourceStream(objType.Namespace + PBKX.License))
					using (System.IO.BinaryReader ioBinaryReader = new System.IO.BinaryReader(ionetStream))
					baLicenseBinary = ioBinaryReader.ReadBytes((int)ioBinaryReader.BaseStream.Length);
				}
				catch
				{
					baLicenseBinary = null;
				}
				string sDeploymentKeyCurrent = sDeploymentKey;
				// With no key change pending, sDeploymentKey still holds its initial value, so the
				// current DeploymentKey is read here instead, outside the lock.
				if (!bCallSetLicenseInformation && sDeploymentKey == string.Empty)
				{
					sDeploymentKeyCurrent = DeploymentKey;
				}
				
				bool isHeadlessMode = IsHeadlessMode();
				mtuvy = LicenseChecker.Validate(GetType(), 
					new LicenseInstance(this, sDeploymentKeyCurrent, isHeadlessMode),
					baLicenseBinary, out iLicenseErrorCode, out DateTime dtExpirationDate, ref _featureNumbers, new DeploymentHandler(ReceiveDeploymentEvent), false);

				mtuvb = false;
				// mtuvb marks a headless run whose expiration date has passed; InitChart later
				// uses it to show the trial notice.
				if (IsHeadlessMode() && dtExpirationDate < DateTime.Now)
				{
					mtuvb = true;
				}

				lock (mtusm)
				{
					mtusk = iLicenseErrorCode;
				}
			}
			return true;
		}

		private void ReceiveDeploymentEvent(DeploymentInfo deploymentInfo)
		{
			// A positive deployment event records the time and sets mtusl to
			// FeatureNumberTraderPro. A negative event stores the event's error code instead.
			if (deploymentInfo.Type == DeploymentEventType.DeploymentTrue)
			{
				mtusn = true;
				mtusp = GetCurrentTimeMillis();
				mtusl = FeatureNumberTraderPro;
			}
			else if (deploymentInfo.Type == DeploymentEventType.DeploymentFalse)
			{
				mtusn = false;
				mtusl = deploymentInfo.ErrorCode;
				// The shared error code is overwritten only when it currently holds
				// FeatureNumberTraderPro, so other error codes already stored are kept.
				if (mtusk == FeatureNumberTraderPro)
				{
					lock (mtusm)
					{
						mtusk = deploymentInfo.ErrorCode;
					}
				}
				Deployment_DoFalse();
			}
			else
			{
				// Any event type other than the two deployment results throws.
				throw new System.ArgumentException(DeploymentUnkownType);
			}
		}

		private void Deployment_DoFalse()
		{
			// With a dispatcher, the redraw is queued asynchronously on the UI thread. Otherwise a
			// warning is logged with a stack trace that skips this frame and omits file
			// information.
			if (Dispatcher != null)
			{
				this.Dispatcher.BeginInvoke(new System.Action(RenderForced));
			}
			else
			{
				string event_source = "LanneRen.ReceiveDeploymentEvent";

				StackTrace stackTrace = new StackTrace(1, false);
				Messages(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, event_source, DeploymentErrorString, stackTrace.ToString(), false, null);
			}
		}

		internal void RenderForced()
		{
			// Nothing is drawn while the update counter is negative.
			if (mtuvg >= 0)
			{
				// Async mode coalesces requests into one dispatcher post. Thread-safe updates
				// block the caller until the UI thread has run mtuqo. In every other case the
				// render runs directly on the calling thread.
				if (GetRenderingMode() == ChartUpdateTypes.Async)
				{
					FrameBasedSynchronization();
				}
				else if (m_renderOptions != null && m_renderOptions.m_bThreadSafeUpdates)
				{
					this.Dispatcher.Invoke(mtuqo);
				}
				else
				{
					RenderInternalUsingAsync();
				}
			}
		}

		internal bool CheckLicenseStatus_isOK()
		{
			// Reports OK exactly when mtuul is false.
			return !mtuul;
		}

		internal bool CheckLicenseStatus_DoContinue()
		{
			return true;
		}

        #region pixel alignment offset API

        public PointFloat PixelAlignmentOffset()
        {
            return PointFloatTools.CalculateRelativeMotion(mtuum);
        }

        public PointFloat CalculatePixelAlignmentOffset(bool ReparseParent = true)
        {
            Visual source;
            // The offset is measured from mtvac when that element is the current Content, and from
            // the control itself otherwise.
            if (mtvac != null && mtvac == Content)
            {
                source = mtvac;
            }
            else
            {
                source = this;
            }

            // The root of the visual tree is cached in mtutg. Passing ReparseParent false reuses
            // the cache and avoids walking the tree again.
            if (ReparseParent || mtutg == null)
            {
                Visual target = source;
                while (true)
                {
                    Visual v = VisualTreeHelper.GetParent(target) as Visual;
                    if (v == null)
                    {
                        break;
                    }
                    target = v;
                }

                mtutg = target;
            }

            // An element that is its own root is not attached to a tree, so NaN is returned for
            // both axes.
            if (mtutg == source || mtutg == null)
            {
                return new PointFloat(float.NaN, float.NaN);
            }

            Matrix m = ((source.TransformToAncestor(mtutg) as Transform).Value);
            // The translation is scaled by mtuui or mtuuj and reduced with % 1 to its fractional
            // part. For example, OffsetX 10.25 with mtuui 2 gives 20.5 % 1 = 0.5. The sign follows
            // the operand, so -10.25 with a factor of 1 gives -0.25.
            return new PointFloat((float)m.OffsetX * mtuui % 1, (float)m.OffsetY * mtuuj % 1);
        }

        /// <summary>
        /// Checks if number of visual pixels is integral.
        /// </summary>
        public bool IsPixelAlignmentOK()
        {
            // The tree is always reparsed here. NaN fails both comparisons, so a detached control
            // reports false.
            var p = CalculatePixelAlignmentOffset();
            
            return Math.Abs(p.X) < 0.0001 && Math.Abs(p.Y) < 0.0001;
        }

        #endregion  pixel alignment offset API

        private static string GetItemMessageByErrorLevel(AlfErrorLevel local_Code)
        {
            // Each known error level maps to its resource text. Any value without a branch falls
            // back to the enum's ToString, which yields digits for integers cast from codes that
            // have no named member.
            if (local_Code == AlfErrorLevel.AssemblyTooNew)
            {
                return PBKX.Ms_assembly_too_new;
            }
            if (local_Code == AlfErrorLevel.Debugger)
            {
                return PBKX.Ms_debugger;
            }
            if (local_Code == AlfErrorLevel.Deactivated)
            {
                return PBKX.Ms_deactivated;
            }
            if (local_Code == AlfErrorLevel.Designer)
            {
                return PBKX.Ms_designer;
            }
            if (local_Code == AlfErrorLevel.FloatingFailed)
            {
                return PBKX.Ms_floating_failed;
            }
            if (local_Code == AlfErrorLevel.LicenseDataInvalid)
            {
                return PBKX.Ms_license_data_invalid;
            }
            if (local_Code == AlfErrorLevel.MonkeyBusiness)
            {
                return PBKX.Ms_monkey_business;
            }
            if (local_Code == AlfErrorLevel.NotActivated)
            {
                return PBKX.Ms_not_activated;
            }
            if (local_Code == AlfErrorLevel.NotActivatedToThisMachine)
            {
                return PBKX.Ms_not_activated_to_this_machine;
            }
            if (local_Code == AlfErrorLevel.NoLicenseAvailable)
            {
                return PBKX.Ms_no_license_available;
            }
            if (local_Code == AlfErrorLevel.DateExpired)
            {
                return PBKX.Ms_date_expired;
            }
            if (local_Code == AlfErrorLevel.EvaluationExpired)
            {
                return PBKX.Ms_evaluation_expired;
            }
            if (local_Code == AlfErrorLevel.ArctionServerPingFailed)
            {
                return PBKX.Ms_arction_ping_server_failed;
            }
            if (local_Code == AlfErrorLevel.CustomerServerPingFailed)
            {
                return PBKX.Ms_customer_ping_server_failed;
            }
            if (local_Code == AlfErrorLevel.InternetServerPingFailed)
            {
                // The internet ping failure shows the customer-server text and then the internet
                // text, separated by a blank line.
                return PBKX.Ms_customer_ping_server_failed + Environment.NewLine + Environment.NewLine + PBKX.Ms_internet_ping_server_failed;
            }
            return local_Code.ToString();
        }


        #region IWeakEventListener members

        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, System.EventArgs e)
		{
			// This can run on the thread that raised the event. The code is stored under mtusm,
			// the UI reaction is queued through the dispatcher, and true tells the weak event
			// manager that the event was handled.
			ElvaRo.Licensing.CustomDataEventArgs cet = e as ElvaRo.Licensing.CustomDataEventArgs;
			lock (mtusm)
			{
				mtusk = cet.Data1;
			}
			this.Dispatcher.BeginInvoke(new System.Action(OnLicenseStatusChanged));
			return true;
		}


		#endregion

		private void myDispatcherTimer_Tick(object sender, System.EventArgs e)
		{
			// The timer is stopped so that it acts as a one-shot, and its pending flag is cleared
			// before rendering.
			mtupz.Stop();
			mtutx = false;
			RenderInternalUsingAsync();
		}

		private void FrameBasedSynchronization()
		{
            // A delayed draw in progress, or a post already waiting for a frame, absorbs this
            // request. Many calls before the dispatcher runs therefore produce a single render.
            if (m_bInDelayedDraw)
            {
                return;
            }

            if (m_bWaitingForFrame)
			{
				return;
			}
			m_bWaitingForFrame = true;

			// The delegate is created once and reused, so repeated posts do not allocate a new
			// Action each time.
			if (mtuvq == null)
				mtuvq = new System.Action(RenderInternalUsingAsync);

			this.Dispatcher.BeginInvoke(mtuvq, m_priorityTimer, null);
		}

		

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled away unless
		/// DEBUG_CAM_LOCATION is defined where they are made.
		/// </summary>
		[Conditional("DEBUG_CAM_LOCATION")]
		void DebugCameraTrace()
		{
		}

		private void InitChart(bool bRefreshControls, int iLicenseErrorCode, int lastUserMessage, string sDeveloperMessage, bool allowPointTransfer)
		{
			if (bRefreshControls)
			{
				if (m_listHorizontalScrollBars != null)
				{
					foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
					{
						UpdateHorizontalScrollBar(scrollBar);
					}
				}
				if (m_listVerticalScrollBars != null)
				{
					foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
					{
						UpdateVerticalScrollBar(scrollBar);
					}
				}
				RefreshView(mtuqc);
			}

			// The zoom rectangle is switched off and optional debug data drawn before the license
			// notice is chosen.
			m_rd.ZoomRectEnabled = false;
			if (m_chartOptions.m_bShowDebugData)
			{
				DrawDebugData();
			}

			bool isAcademic = mtuvy != null ? mtuvy.IsAcademic : false;

			switch (iLicenseErrorCode)
			{
				// Code 0 shows the no-license message. Code 1 builds a message from its parts,
				// code 2 handles the trial countdown, and any other code hides the notice.
				case 0:
					ShowLicensingInformations(GetItemMessageByErrorLevel(AlfErrorLevel.NoLicenseAvailable));
					break;

				case 1:
					{
						StringBuilder errorMessageBuilder = null;
						if (lastUserMessage > 0)
						{
							// User message 2 is skipped when the license object allows no debug or
							// designer restriction.
							if (lastUserMessage != 2 || mtuvy == null || !mtuvy.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
							{
								errorMessageBuilder = new StringBuilder();
								errorMessageBuilder.Append(GetItemMessageByErrorLevel((AlfErrorLevel)lastUserMessage));
							}
						}

						// Each part is placed on its own line. For example, lastUserMessage 0, a
						// developer message and allowPointTransfer true give the developer
						// message, a line break, and then mtupy.
						if (sDeveloperMessage != null)
						{
							if (errorMessageBuilder == null)
							{
								errorMessageBuilder = new StringBuilder();
								errorMessageBuilder.Append(sDeveloperMessage);
							}
							else
							{
								errorMessageBuilder.AppendLine();
								errorMessageBuilder.Append(sDeveloperMessage);
							}
						}

						if (allowPointTransfer)
						{
							if (errorMessageBuilder == null)
								errorMessageBuilder = new StringBuilder();
							else
								errorMessageBuilder.AppendLine();
							errorMessageBuilder.Append(mtupy);
						}

						// Assembled text takes priority. Without any text, the expired-headless
						// flag selects the trial notice, then the academic flag selects the
						// academic notice, and if neither is set nothing is shown.
						if (errorMessageBuilder != null)
						{
							ShowLicensingInformations(errorMessageBuilder.ToString());
						}
						else if (mtuvb)
						{
							ShowLicensingInformations_trial();
						}
						else if (isAcademic)
						{
							ShowLicensingInformations_Academic();
						}
					}
					break;
				case 2:
					if (lastUserMessage > 0)
					{
						ShowLicensingInformations(GetItemMessageByErrorLevel((AlfErrorLevel)lastUserMessage));
					}
					else
					{
						HideLicensingInformations();

						int currentTime = GetCurrentTimeMillis();
						// Remaining days are fetched again only on the first pass (mtust 0) or
						// when ResolveTimeDiff reports more than 43200000 since the last fetch.
						// Between fetches the cached mtusu is reused.
						if (43200000 < ResolveTimeDiff(currentTime, mtust) || mtust == 0)
						{
							mtust = currentTime;
							var licenseHandler = new LicenseHandler();
							var licInfo = licenseHandler.GetLicenseInfo(); 
							mtusu = licInfo.RemainingUsageDays;
						}

						// The boundary is inclusive: 5 remaining days uses the low-value text with
						// the flag set to true, while 6 uses the normal text.
						if (mtusu <= 5)
						{
							SetTrialWarningMessage(string.Format(Informations_TrialValue_Low_2, mtusu), true);
						}
						else
						{
							SetTrialWarningMessage(string.Format(Informations_For3, mtusu), false);
						}
					}
					break;
				default:
					HideLicensingInformations();
					break;
			}
			// EndInitChart runs for every license code.
			EndInitChart();
		}
        #endregion


        #region internal part
        #region for measuring and debugging delay during rendering

		/// <summary>
		/// Called when the rendering is blocked to check performance and that it doesn't go unnoticed to developer.
		/// </summary>
		private void CheckForReducedBeginEndUpdateCount()
		{
			//init
			if (mtuww == null)
			{
				// The stopwatch is created lazily on first use and kept afterwards.
				mtuww = new System.Diagnostics.Stopwatch();
			}

			// The stopwatch restarts each time the count is seen at zero. Elapsed time is
			// therefore the length of the current blocked stretch, and mtuwv limits the warning to
			// one per stretch.
			if (mtuve == 0)
			{
				//IF not blocked, reset timer and check if
				//rendering is no longer blocked
				mtuww.Restart();
				mtuwv = false;
			}
			else if (!mtuwv)
			{
				//IF blocked, check that
				//  1) it is not already noticed that there is a problem
				// & 2) enough time has passed so it cannot be a single event
				long currentValue = mtuww.ElapsedMilliseconds;
				if (currentValue > mtuwu)
				{
					//report problem. Had rendering recovered, this would be only triggered in
					// the case that the count has been mistakenly increased.
					Messages(MessageSeverity.Warning, MessageType.BeginUpdateEndUpdateCallCountMismatch, this,
						string.Format("Possible call count mistmatch between BeginUpdate() and EndUpdate() calls. Current count is {0} and rendering has been blocked for {1} milliseconds. Verify your code.", mtuve, currentValue), null, false, null);

					mtuwv = true;
				}
			}
		}
		#endregion

		internal void ClearMainRenderMetaData()
		{
			// Clearing mtusf and resetting the title's available area to empty and its preferred
			// size to -1 by -1 removes the layout data kept from the last main render.
			mtusf = null;
			if (this.m_title != null)
			{
				this.m_title.m_rectAvailableArea = RectangleRD.Empty;
				this.m_title.m_sizePreferredSize = new SizeFloat(-1, -1);
			}
		}
		#endregion
    }
}
