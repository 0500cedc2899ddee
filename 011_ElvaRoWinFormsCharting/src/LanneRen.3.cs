/*
 * Holds part of the LanneRen chart control: a drawing test routine, a static pass-through for a
 * rendering-engine setting, and license activation with the on-screen messages that follow it.
 * ActivateProduct_AMD consumes a deployment key change under DeploymentKeyLock, loads an embedded
 * resource and passes both to LicenseChecker.Validate. It keeps the result in oapgp and the error
 * code in oapdn, which is written under the oapdp lock. Deployment callbacks come back through
 * CustomDataEvent, which updates the same fields and queues a redraw on the UI thread with
 * BeginInvoke. ActivationOrTrial_MT turns an activation pass and error code into text for the
 * ShowCustomDataIfNeeded methods, then calls RefreshCustomData.
 */
namespace ElvaRo.WinForms.Charting
{
  using global::System;
  using global::System.Collections;
  using global::System.Collections.Generic;
  using global::System.Collections.Specialized;
  using global::System.Drawing;
  using global::System.Globalization;
  using global::System.Linq;
  using global::System.Runtime.CompilerServices;
  using global::ElvaRo.Licensing;
  using global::ElvaRo.RenderingDefinitions;
  using global::ElvaRo.RenderingEngine;
  using global::ElvaRo.WinForms.Charting;
  using global::ElvaRo.WinForms.Charting.Views;
  using global::System.Threading;

  public sealed partial class LanneRen : System.Windows.Forms.UserControl, ElvaRo.WinForms.Charting.IChartNode, ElvaRo.WinForms.Charting.IChartNodeInt, IDisposable
  {
    /// <summary>
    /// Draws a fixed 5x5 purple polygon at (100,100) and a column of semi-transparent 5-unit
    /// squares. Their x positions (99.1 to 100, -0.3 to 0.6) and widths (5 to 5.6) differ by
    /// fractions of a unit, so edge placement can be compared by eye.
    /// </summary>
    private void LanneRenTestWhiteSetup()
    {
      PointFloat[] points2 = new PointFloat[4];
      points2[0] = new PointFloat(100.0f, 100.0f);
      points2[1] = new PointFloat(100.0f, 105.0f);
      points2[2] = new PointFloat(105.0f, 105.0f);
      points2[3] = new PointFloat(105.0f, 100.0f);
      // The polygon is created only on the first call and cached in oapbt, so later calls reuse it
      // and any change to points2 has no effect after that.
      if (oapbt == null)
      {
        oapbt = m_rd.CreatePolygon_(points2, false, 1.0f, LineStyleRD.Solid, 1, 
          HatchStyleRD.Solid, ColorRD.Purple.ToArgb(), ColorRD.Transparent, 
          true, false);
      }

      m_rd.DrawPolygon(oapbt);

      float x_ = 110;
      float y_ = 100;

      m_rd.DrawRectangle(new RectangleRD(x_, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Orange));
      // y_ runs 100, 109.5, 130, 140, … down the column; the step of 20 before the -0.3 square
      // leaves a wider gap there.
      y_ += 9.5f;
      m_rd.DrawRectangle(new RectangleRD(99.5f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 20.5f;
      m_rd.DrawRectangle(new RectangleRD(100.0f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(99.6f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(99.5f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(99.4f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(99.1f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(0.0f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(0.1f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(0.0f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(0.0f, y_, 5.2f, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(0.0f, y_, 5.6f, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 20;
      m_rd.DrawRectangle(new RectangleRD(-0.3f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
      y_ += 10;
      m_rd.DrawRectangle(new RectangleRD(0.6f, y_, 5, 5), ColorRD.FromArgb(120, ColorRD.Red));
    }


    #region Test

    /// <summary>
    /// Used for testing only
    /// </summary>
    public static int GpuUpdateType
    {
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      get
      {
        // The getter and setter forward to the static RenderingEngineSettings.GpuUpdateType, so
        // the value is shared by all code using that setting rather than held per control.
        return RenderingEngineSettings.GpuUpdateType;
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      set
      {
        RenderingEngineSettings.GpuUpdateType = value;
      }
    }

    #endregion

    #region Activation code (AMD implementation)

    /// <summary>
    /// Validates the license when it has not been validated yet or the deployment key has changed.
    /// </summary>
    private bool ActivateProduct_AMD(out int errorCode)
    {
      // Starts from the last stored code, so when no validation runs the caller gets the previous
      // result unchanged.
      errorCode = oapdn;

      #region Get custom license and feature numbers from M_CustomLicense_ key

      bool hasDeploymentKeyChanged = false;
      string newDeploymentKeyValue = string.Empty;
      // The change flag is read and cleared together with copying the key inside the lock, so each
      // key change is consumed once even if another thread sets it at the same moment.
      lock (DeploymentKeyLock)
      {
        if (HasDeploymentKeyChanged)
        {
          hasDeploymentKeyChanged = true;
          newDeploymentKeyValue = DeploymentKey;
          HasDeploymentKeyChanged = false;
        }
      }

      #endregion
      // See if Trial/Activation is needed. Perform it if so.
      if (oapgp == null
        || hasDeploymentKeyChanged)
      {
        // Validation runs only on the first call, while oapgp is null, or after a deployment key
        // change.
        byte[] sPrivateBinFile;
        try
        {
          string privateBinFileNamespace;
          string privateBinFileName;
          // The resource name is the control type's namespace plus a fixed suffix, and the whole
          // stream is read into one byte array.
          System.Reflection.Assembly privateBinResourceAssembly = ChartTools.GetPrivateBinFileAssemblyAndNames(this, out privateBinFileNamespace, out privateBinFileName);
          Type t = this.GetType();
          using (System.IO.Stream resInput = privateBinResourceAssembly.GetManifestResourceStream(
              t.Namespace + global::tcxcn.pwimw(32035)))
          {
            using (System.IO.BinaryReader resBinaryReader2 = new System.IO.BinaryReader(resInput))
            {
              sPrivateBinFile = resBinaryReader2.ReadBytes((int)resBinaryReader2.BaseStream.Length);
            }
          }
        }
        catch
        {
          // Any failure while finding or reading the resource leaves sPrivateBinFile null, and
          // validation still goes ahead with null.
          sPrivateBinFile = null;
        }

        // Without a change newDeploymentKeyValue is always empty, so the current DeploymentKey is
        // used. After a change, the value captured under the lock is used, even if it is empty.
        string deploymentKeyValueToUse = newDeploymentKeyValue;
        if (!hasDeploymentKeyChanged && newDeploymentKeyValue == String.Empty)
          deploymentKeyValueToUse = DeploymentKey;

        bool isBindingLocal = IsLicensingLocal();
        // Validate also updates _featureNumbers by reference and receives CustomDataEvent as its
        // deployment handler, so later results arrive through that method.
        oapgp = ElvaRo.Licensing.LicenseChecker.Validate(GetType(),
          new ElvaRo.Licensing.LicenseInstance(this, deploymentKeyValueToUse, isBindingLocal),
          sPrivateBinFile, out errorCode, out DateTime licensingServerUtcTrialLeftCheckTime, ref _featureNumbers, new ElvaRo.Licensing.DeploymentHandler(this.CustomDataEvent), false);

        // oapft is reset on each validation and set only for local licensing whose returned check
        // time is already earlier than now. ActivationOrTrial_MT reads it to choose the
        // expired-evaluation message.
        oapft = false;

        #region Determine when evaluation left quota needs to be checked again

        if (IsLicensingLocal() == true)
        {
          if (licensingServerUtcTrialLeftCheckTime < DateTime.Now)
          {
            oapft = true;
          }
        }

        #endregion

        {
          int activation2 = errorCode;
          // Written under oapdp, the same lock the deployment callbacks use for oapdn.
          lock (oapdp)
          {
            oapdn = activation2;
          }
        }
      }

      // Returns true on every path; the outcome is reported only through errorCode.
      return true;
    }

    /// <summary>
    /// On Success it sets oapdq, stamps oapds with the current minute count and sets oapdo to
    /// FeatureNumberTraderPro. On Failed it stores the error in oapdo, overwrites oapdn only while
    /// it equals FeatureNumberTraderPro, and schedules a redraw. Any other event type throws
    /// ArgumentException.
    /// </summary>
    private void CustomDataEvent(DeploymentInfo data)
    {
      if (data.Type == ElvaRo.Licensing.DeploymentEventType.Success)
      {
        oapdq = true; 
        oapds = GetMinutesSinceMinuteZero();
        oapdo = FeatureNumberTraderPro;
        return;
      }
      else if (data.Type == ElvaRo.Licensing.DeploymentEventType.Failed)
      {
        oapdq = false;
        oapdo = data.ErrorCode;
        if (oapdn == FeatureNumberTraderPro)
        {
          lock (oapdp)
          {
            oapdn = data.ErrorCode;
          }
        }
        DeploymentKey_InitializeShowMessages();
        return;
      }
      else
      {
        throw new ArgumentException(global::tcxcn.pwimw(32014));
      }
    }

    private void DeploymentKey_InitializeShowMessages()
    {
      // BeginInvoke needs a live window handle, so the call returns quietly for a disposed control
      // or one without a handle.
      if (this.IsDisposed)
        return;
      if (this.IsHandleCreated == false)
        return;

      Action action = new Action(DeploymentKey_InitializeShowMessages_MT);

      this.BeginInvoke(action); // We cannot cross thread to core components.
    }

    internal void DeploymentKey_InitializeShowMessages_MT()
    {
      // A negative oapfx skips the refresh entirely.
      if (oapfx < 0)
        return;

      // Async updates go through MsgLoopStartSend. With thread-safe updates the oapbu delegate
      // runs synchronously through Invoke. Otherwise RefreshView is called directly, but only once
      // the control is created.
      if (GetUpdateType() == ChartUpdateTypes.Async)
      {
        MsgLoopStartSend();
      }
      else
      {
        if (m_renderOptions.m_bThreadSafeUpdates && this.Created == true)
        {
          this.Invoke(oapbu);
        }
        else
        {
          if (this.Created == true)
            DeploymentKey_InitializeShowMessages_MT2();
        }
      }
    }

    internal void DeploymentKey_InitializeShowMessages_MT2()
    {
      RefreshView();
    }

    /// <summary>
    /// Maps each listed AlfErrorLevel to its message string. InternetServerPingFailed joins the
    /// customer-server text and a second text with a blank line between them, and any unlisted
    /// value falls back to the enum name.
    /// </summary>
    private static string licensing_errorCode2Message(LanneRen.AlfErrorLevel error)
    {
      switch (error)
      {
        case LanneRen.AlfErrorLevel.AssemblyTooNew: return global::tcxcn.pwimw(32095);
        case LanneRen.AlfErrorLevel.Debugger: return global::tcxcn.pwimw(32145);
        case LanneRen.AlfErrorLevel.Deactivated: return global::tcxcn.pwimw(32212);
        case LanneRen.AlfErrorLevel.Designer: return global::tcxcn.pwimw(32310);
        case LanneRen.AlfErrorLevel.FloatingFailed: return global::tcxcn.pwimw(32383);
        case LanneRen.AlfErrorLevel.LicenseDataInvalid: return global::tcxcn.pwimw(32463);
        case LanneRen.AlfErrorLevel.MonkeyBusiness: return global::tcxcn.pwimw(32561);
        case LanneRen.AlfErrorLevel.NotActivated: return global::tcxcn.pwimw(32528);
        case LanneRen.AlfErrorLevel.NotActivatedToThisMachine: return global::tcxcn.pwimw(32624);
        case LanneRen.AlfErrorLevel.NoLicenseAvailable: return global::tcxcn.pwimw(32577);
        case LanneRen.AlfErrorLevel.DateExpired: return global::tcxcn.pwimw(32685);
        case LanneRen.AlfErrorLevel.EvaluationExpired: return global::tcxcn.pwimw(32662);
        case LanneRen.AlfErrorLevel.ArctionServerPingFailed: return global::tcxcn.pwimw(24631);
        case LanneRen.AlfErrorLevel.CustomerServerPingFailed: return global::tcxcn.pwimw(24680);
        case LanneRen.AlfErrorLevel.InternetServerPingFailed: return global::tcxcn.pwimw(24680) + Environment.NewLine + Environment.NewLine +
        global::tcxcn.pwimw(24653);
        default: return error.ToString();
      }
    }

    /// <summary>
    /// Stores e.Data1 as the current activation code under oapdp, then queues CustomDataEvent_MT on
    /// the UI thread.
    /// </summary>
    private void CustomDataEvent(object sender, CustomDataEventArgs e)
    {
      lock (oapdp)
      {
        oapdn = e.Data1;
      }

      this.BeginInvoke(new Action(CustomDataEvent_MT));
    }

    private void Activation_TimerTick(object sender, EventArgs e)
    {
      // Stops the oapbe timer and clears oapep before redrawing.
      oapbe.Stop();
      oapep = false;

      RefreshView();
    }

    private void ActivationOrTrial_MT(bool bTimerTick, int activationPass, int activation, string message, bool strongWarning)
    {
      // On a timer tick, each horizontal and vertical scroll bar is passed to qbtwk or qbtwl, and
      // the view is relocated with oapbi before any message is chosen.
      if (bTimerTick == true)
      {
        if (m_listHorizontalScrollBars != null)
        {
          foreach (HorizontalScrollBar hScrollBar in m_listHorizontalScrollBars)
          {
            qbtwk(hScrollBar);
          }
        }
        if (m_listVerticalScrollBars != null)
        {
          foreach (VerticalScrollBar vScrollBar in m_listVerticalScrollBars)
          {
            qbtwl(vScrollBar);
          }
        }
        ViewLocate(oapbi);

      }

      m_rd.ZoomRectEnabled = false;

      if (m_chartOptions.m_bShowDebugData)
        ShowDebugData();

      // Only true when a validation result exists and reports an academic license.
      bool bAcademic = false;
      if (oapgp != null)
        if (oapgp.IsAcademic == true)
        {
          bAcademic = true;
        }

          // The switch runs whether or not oapgp is null, because the preceding if only guards the
          // bAcademic assignment.
          switch (activationPass)
          {
            case 0:
              {
                // Pass 0 always shows the no-license-available message.
                ShowCustomDataIfNeeded(licensing_errorCode2Message(LanneRen.AlfErrorLevel.NoLicenseAvailable));
              }
              break;
            case 1:
              {

                // Pass 1 joins up to three parts with line breaks: the text for a positive
                // activation code, the caller's message and oapbd when strongWarning is set. For
                // example, activation 0, message "X" and strongWarning true give "X", a line
                // break, then oapbd.
                System.Text.StringBuilder customDataText = null;
                if (activation > 0)
                {
                  // Code 2 adds no text when the license allows deployment without debugger or
                  // designer limits and there is no developer license.
                  if (activation == 2 && oapgp != null && oapgp.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                  {
                    // Do nothing here
                  }
                  else
                  {
                    customDataText = new System.Text.StringBuilder();
                    customDataText.Append(licensing_errorCode2Message((LanneRen.AlfErrorLevel)activation));
                  }
                }
                if (message != null)
                {
                  if (customDataText == null)
                  {
                    customDataText = new System.Text.StringBuilder();
                    customDataText.Append(message);
                  }
                  else
                  {
                    customDataText.AppendLine();
                    customDataText.Append(message);
                  }
                }

                if (strongWarning == true)
                {
                  if (customDataText == null)
                  {
                    customDataText = new System.Text.StringBuilder();
                  }
                  else
                  {
                    customDataText.AppendLine();
                  }
                  customDataText.Append(oapbd);
                }

                if (customDataText != null)
                {
                  ShowCustomDataIfNeeded(customDataText.ToString());
                }
                else if (oapft == true)
                {
                  ShowCustomDataIfNeeded_EvaluationLicenseDateExpired();
                }
                else if (bAcademic == true)
                {
                  ShowCustomDataIfNeeded_Academic();
                }
              }
              break;
            case 2:
              {
                // In pass 2 a positive code shows its error. Otherwise the custom data is disabled
                // and the remaining evaluation days are shown instead.
                if (activation > 0)
                {
                  ShowCustomDataIfNeeded(licensing_errorCode2Message((LanneRen.AlfErrorLevel)activation));
                }
                else
                {
                  ShowCustomDataIfNeeded_Disable();
                  int iCurrentMinutes = GetMinutesSinceMinuteZero();
                  // RemainingUsageDays is fetched only when oapdw is zero or more than 43200000
                  // minutes have passed since it was stored. Between fetches the count cached in
                  // oapdx is reused.
                  if (
                    43200000 < GetMinutesBetween(iCurrentMinutes, oapdw)
                    || oapdw == 0
                    )
                  {
                    oapdw = iCurrentMinutes;
                    ElvaRo.Licensing.LicenseHandler sLH = new ElvaRo.Licensing.LicenseHandler();
                    ElvaRo.Licensing.LicenseInfo info = sLH.GetLicenseInfo();
                    oapdx = info.RemainingUsageDays;
                  }

                  // Five days or fewer shows the text as a warning. For example, 3 days yields the
                  // first string, then "3", then the second string, with the flag set to true.
                  if (oapdx <= 5)
                  {
                    string sWarn = global::tcxcn.pwimw(24749);
                    sWarn = System.String.Concat(sWarn, oapdx);

                    sWarn = System.String.Concat(sWarn, global::tcxcn.pwimw(24720));
                    ShowCustomDataIfNeeded_EvaluationLicenseInfo(sWarn, true);
                  }
                  else
                  {
                    string sInformation = global::tcxcn.pwimw(24891);
                    sInformation = System.String.Concat(sInformation, oapdx);
                    sInformation = System.String.Concat(sInformation, global::tcxcn.pwimw(24878));
                    ShowCustomDataIfNeeded_EvaluationLicenseInfo(sInformation, false);
                  }
                }

              }
              break;
            default:
              // Any pass number other than 0, 1 or 2 just disables the custom data.
              ShowCustomDataIfNeeded_Disable();
              break;
          }
      // Runs after every pass so the chosen text, or its removal, is applied.
      RefreshCustomData();
    }

    #endregion

  }
}
