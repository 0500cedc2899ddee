/// <summary>
/// Manages licensing through LicenseManager, which runs every action in ExecuteAction against a
/// CryptoLicense and returns an int holding two 16-bit codes (the high word is set from an
/// ActivationError value by the callers that have one). ResolveStatus splits that int into a
/// ServerResponse and an ActivationError. GetStatusCode and GetCurrentStatus repack the pair for
/// their callers. CheckLicense and the StoreDate action keep a date record per license key through
/// LicenseStorage, and ActivateLicense and the Check action call CheckLicense to create it.
/// LicenseResult and DeploymentInfo are small immutable result values, and a lazily started
/// background thread drains a shared queue of delegates.
/// </summary>
internal struct LicenseResult
{
    internal readonly bool IsSuccess;
    internal readonly string Message;
    internal readonly System.Exception Error;
    private LicenseResult(bool isSuccess, string message, System.Exception error)
    {
        this = default(LicenseResult);
        this.IsSuccess = isSuccess;
        this.Message = message;
        this.Error = error;
    }
    /// <summary>
    /// Lets callers test a result directly, as in if (result), without reading IsSuccess.
    /// </summary>
    public static implicit operator bool(LicenseResult result)
    {
        return result.IsSuccess;
    }
    internal static LicenseResult Failure(string message, System.Exception error = null)
    {
        return new LicenseResult(false, message, error);
    }
    /// <summary>
    /// A success carries no Error, so only failures built with an exception have one.
    /// </summary>
    internal static LicenseResult Success(string message = "")
    {
        return new LicenseResult(true, message, null);
    }
}
namespace ElvaRo.Licensing
{
    /// <summary>
    /// The setters are private, so a value only gets its type and code through the constructor, and
    /// ErrorCode is 0 when it is not given.
    /// </summary>
    public struct DeploymentInfo
    {
        private int errorCode;
        private ElvaRo.Licensing.DeploymentEventType eventType;
        public DeploymentInfo(ElvaRo.Licensing.DeploymentEventType type, int errorCode = 0)
        {
            this.eventType = type;
            this.errorCode = errorCode;
        }
        public int ErrorCode
        {
            get
            {
                return this.errorCode;
            }
            private set
            {
                this.errorCode = value;
            }
        }
        public ElvaRo.Licensing.DeploymentEventType Type
        {
            get
            {
                return this.eventType;
            }
            private set
            {
                this.eventType = value;
            }
        }
    }
}
internal struct ProductInfo
{
    internal static readonly string ProductId = "PRODUCT_ID";
}
/// <summary>
/// All public entry points end in ExecuteAction. Its int result keeps one code in the low 16 bits
/// and one in the high 16 bits.
/// </summary>
internal static class LicenseManager
{
    #region Fields

    private const string ActivationLimitMessage = "activation limit reached";
    private const LogicNP.CryptoLicensing.LicenseStatus StatusNonBlocking = (LogicNP.CryptoLicensing.LicenseStatus)16;
    private const LogicNP.CryptoLicensing.LicenseStatus StatusActivationFailed = (LogicNP.CryptoLicensing.LicenseStatus)64;
    private const LogicNP.CryptoLicensing.LicenseStatus StatusDeactivated = (LogicNP.CryptoLicensing.LicenseStatus)262144;
    /// <summary>
    /// Created at most once under callbackLock; the field keeps its value after the thread's loop
    /// ends, so later calls to StartCallbackThread do nothing.
    /// </summary>
    private static System.Threading.Thread callbackThread = null;
    private static object callbackLock = new object();
    /// <summary>
    /// Each delegate is invoked with no arguments on the callback thread, in the order it was
    /// queued.
    /// </summary>
    private static System.Collections.Generic.Queue<System.Delegate> callbackQueue =
        new System.Collections.Generic.Queue<System.Delegate>();

    #endregion
    #region Methods
     
    private static void StartCallbackThread()
    {
        lock (callbackLock)
        {
            if (callbackThread == null)
            {
                // The counter counts consecutive idle passes of about 10 ms each, and any work
                // resets it, so the thread ends after roughly 50 empty passes, about half a second
                // with nothing queued.
                callbackThread = new System.Threading.Thread(() =>
                {
                    int counter = 0;
                    while (counter < 50)
                    {
                        while (callbackQueue.Count > 0)
                        {
                            callbackQueue.Dequeue().DynamicInvoke();
                            counter = 0;
                        }
                        System.Threading.Thread.Sleep(10);
                        counter++;
                        // A second look under the queue's lock, so an item queued during the sleep
                        // keeps the loop alive for another pass.
                        lock (callbackQueue)
                        {
                            if (callbackQueue.Count > 0)
                            {
                                counter = 0;
                            }
                        }
                    }
                });

                callbackThread.IsBackground = true;
                // The apartment state must be set before Start, so delegates that need a
                // single-threaded apartment can run here.
                callbackThread.SetApartmentState(System.Threading.ApartmentState.STA);
                callbackThread.Start();
            }
        }
    }

    /// <summary>
    /// Returns 15 when the date record for key blocks use, otherwise 0. A stored date at or after
    /// now, or one that fails to decode, gives 15 at once. A past date, or no record when force is
    /// true, writes a fresh current date instead.
    /// </summary>
    internal static int CheckLicense(string key, bool force = false)
    {
        int num = 0;
        byte[] array = LicenseStorage.ReadValue("", key) as byte[];
        // Without force, a missing record leaves num at 0 and the method returns 0 without writing
        // anything.
        bool flag = array == null && force;
        if (array != null)
        {
            try
            {
                System.DateTime dateTime = LicenseStorage.DecodeDate(array);
                if (dateTime >= System.DateTime.Now)
                {
                    return 15;
                }
            }
            catch
            {
                return 15;
            }
            // The stored date lies in the past, so it is replaced with the current date.
            flag = true;
        }
        if (flag)
        {
            // Runs the StoreDate action. A failed write makes the response 1, which GetStatusCode
            // packs as 1 << 16 = 65536, so num is nonzero and the method returns 15.
            LicenseManager.GetStatusCode(LicenseAction.StoreDate, key, out num);
        }
        if (num != 0)
        {
            return 15;
        }
        return 0;
    }
    /// <summary>
    /// Packs the error into the low word and the response into the high word, the reverse of the
    /// layout ExecuteAction and GetCurrentStatus use. The initial int.MaxValue is always
    /// overwritten once ResolveStatus returns.
    /// </summary>
    internal static void GetStatusCode(LicenseAction action, string argument, out int code)
    {
        code = 2147483647;
        ServerResponse response;
        ActivationError error;
        LicenseManager.ResolveStatus(action, argument, out response, out error);
        code = ((int)error & 65535 | (int)response << 16);
    }

    /// <summary>
    /// Splits ExecuteAction's result into its low word (response) and high word (error). For
    /// example, 0x00040001 gives response 1 and error 4.
    /// </summary>
    internal static void ResolveStatus(LicenseAction action, string argument, out ServerResponse response, out ActivationError error)
    {
        response = ServerResponse.Unknown;
        error = ActivationError.Unknown;
        int num = LicenseManager.ExecuteAction(action, argument);
        int num2 = num & 65535;
        int num3 = num >> 16 & 65535;
        response = (ServerResponse)num2;
        error = (ActivationError)num3;
    }

    /// <summary>
    /// Runs the Check action and rebuilds the same high/low layout that ExecuteAction returned.
    /// </summary>
    internal static int GetCurrentStatus()
    {
        ServerResponse response;
        ActivationError error;
        LicenseManager.ResolveStatus(LicenseAction.Check, null, out response, out error);
        return (int)error << 16 | ((int)response & 65535);
    }

    /// <summary>
    /// Never supplies an assembly, since it always returns null. It only detaches itself once a
    /// request names the licensing library.
    /// </summary>
    [System.Obsolete]
    private static System.Reflection.Assembly OnAssemblyResolve(object sender, System.ResolveEventArgs args)
    {
        if (args.Name.Contains("LogicNP.CryptoLicensing"))
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
        }
        return null;
    }
    
    /// <summary>
    /// Unknown actions return 2. Codes set in a branch's num variables go to the low word and those
    /// in num2 or num3 to the high word, so each branch's packing decides which half a caller
    /// reads.
    /// </summary>
    internal static int ExecuteAction(LicenseAction action, string argument)
    {
        System.AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        System.AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;

        // Removes the stored license, first deactivating it with the service when it is
        // machine-bound and its cached status allows. A missing license gives 7, and a failed
        // local removal gives 9.
        if (action == LicenseAction.Deactivate)
        {
            CryptoLicense license = CryptoLicense.LoadStored();
            int num = 0;
            int num2 = 0;
            if (license != null)
            {
                // Evaluation licenses and licenses without a machine code are only removed
                // locally, with no service call.
                if (!license.HasMachineCode || license.IsEvaluationLicense())
                {
                    if (!license.Remove())
                    {
                        num = 9;
                    }
                }
                else
                {
                    LogicNP.CryptoLicensing.LicenseStatus status = license.CachedStatus;
                    // Any other cached status skips the service and only removes the license
                    // locally.
                    if (status == LogicNP.CryptoLicensing.LicenseStatus.Valid || status == StatusNonBlocking)
                    {
                        license.OpenServiceSession();
                        ActivationError activationError = LicenseManager.GetMachineError(license);
                        if (activationError == ActivationError.None)
                        {
                            // A license disabled in the service is still removed locally, with 15
                            // recorded in the high word.
                            if (license.IsLicenseDisabledInService())
                            {
                                num2 = 15;
                                if (!license.Remove())
                                {
                                    num = 9;
                                }
                            }
                            else if (!string.IsNullOrEmpty(license.Deactivate()))
                            {
                                if (!license.Remove())
                                {
                                    num = 9;
                                }
                            }
                            else
                            {
                                // The service returned an empty deactivation result, so the
                                // license is kept and 4 goes in the high word with 1 in the low
                                // word.
                                num2 = 4;
                                num = 1;
                            }
                        }
                        else
                        {
                            // A machine-state problem puts that ActivationError in the high word,
                            // and the license is kept.
                            num2 = (int)activationError;
                            num = 1;
                        }
                        // Closed on every path that opened the session above.
                        license.CloseServiceSession();
                    }
                    else if (!license.Remove())
                    {
                        num = 9;
                    }
                }
            }
            else
            {
                num = 7;
            }
            // Masks num2 to the high word and num to the low word. For example, num2 = 4 and num =
            // 1 give 0x00040001, which is 262145.
            int result = (int)(num2 << 16 & 4294901760L) | (num & 65535);
            if (license != null)
            {
                license.Dispose();
            }
            return result;
        }
        else if (action == LicenseAction.Validate)
        {
            // Validate reports only through the high word; the low word is always 0. A license
            // that cannot be loaded gives 3.
            CryptoLicense license2 = new CryptoLicense();
            int num = 0;
            if (license2.Load())
            {
                if (license2.IsBlocked)
                {
                    num = 13;
                }
                else if (license2.MachineCodeMatches)
                {
                    num = 12;
                }
                else if (license2.HasMachineCode)
                {
                    num = 14;
                }
                else
                {
                    // Only a loaded license that is not blocked and has no machine code is checked
                    // with the service.
                    num = LicenseManager.ValidateOnline(license2);
                }
            }
            else
            {
                num = 3;
            }
            // For example, num = 12 (machine code matches) becomes 12 << 16 = 786432.
            int result2 = (int)(num << 16 & 4294901760L);
            if (license2 != null)
            {
                license2.Dispose();
            }
            return result2;
        }
        else if (action == LicenseAction.Reset)
        {
            // Removes the stored license without contacting the service. No license puts 3 in the
            // high word, and a failed removal puts 9 in the low word.
            CryptoLicense license3 = CryptoLicense.LoadStored();
            int num3 = 0;
            int num4 = 0;
            if (license3 != null)
            {
                if (!license3.Remove())
                {
                    num4 = 9;
                }
            }
            else
            {
                num3 = 3;
            }
            int result3 = (int)(num3 << 16 & 4294901760L) | (num4 & 65535);
            if (license3 != null)
            {
                license3.Dispose();
            }
            return result3;
        }
        else if (action == LicenseAction.Activate)
        {
            CryptoLicense license4 = new CryptoLicense();
            license4.LicenseCode = argument;
            // A non-floating license that needs activation is refused with 10 before anything is
            // validated or saved.
            if (!license4.ActivationsAreFloating && license4.ActivationRequired)
            {
                license4.Dispose();
                return 10;
            }
            // The ActivateLicense code ends up in the low word, because the returned value is not
            // shifted.
            int result4 = LicenseManager.ActivateLicense(license4);
            if (license4 != null)
            {
                license4.Dispose();
            }
            return result4;
        }
        else if (action == LicenseAction.Check)
        {
            // An already stored license counts as success and is not re-checked here.
            CryptoLicense license5 = CryptoLicense.LoadStored();
            if (license5 != null)
            {
                license5.Dispose();
                return 0;
            }
            string embeddedLicenseCode = "EMBEDDED_LICENSE_CODE";
            int num5 = 0;
            // When the embedded code is non-empty, it is activated and saved as if it had been
            // supplied.
            if (!string.IsNullOrEmpty(embeddedLicenseCode))
            {
                if (license5 != null)
                {
                    license5.Dispose();
                }
                license5 = new CryptoLicense();
                license5.LicenseCode = embeddedLicenseCode;
                num5 = LicenseManager.ActivateLicense(license5);
            }
            // After a successful activation, the saved license is reloaded so its expiry key gets
            // a date record, created if none exists.
            if (num5 == 0)
            {
                license5 = CryptoLicense.LoadStored();
                if (license5 != null)
                {
                    LicenseManager.CheckLicense(license5.ExpiryKey, true);
                }
            }
            if (license5 != null)
            {
                license5.Dispose();
            }
            return num5;
        }
        else if (action == LicenseAction.WriteInfoFile)
        {
            // Overwrites the file at the path given in argument with one status word, or "-" when
            // no license is stored. Exceptions from the write are not caught.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            CryptoLicense license6 = CryptoLicense.LoadStored();
            string text = argument;
            if (license6 != null)
            {
                if (license6.ValidateSignature())
                {
                    if (license6.HasMachineCode)
                    {
                        if (license6.MachineCodeMatches)
                        {
                            if (license6.CachedStatus == StatusDeactivated)
                            {
                                stringBuilder.Append("Deactivated");
                            }
                            else
                            {
                                stringBuilder.Append("Activated");
                            }
                        }
                        else
                        {
                            stringBuilder.Append("Not for this machine");
                        }
                    }
                    else
                    {
                        stringBuilder.Append("Not activated");
                    }
                }
                else
                {
                    stringBuilder.Append("Invalid license");
                }
                license6.Dispose();
            }
            else
            {
                stringBuilder.Append("-");
            }
            System.IO.File.WriteAllText(text, stringBuilder.ToString());
            return 0;
        }
        else if (action == LicenseAction.StoreDate)
        {
            // Writes the encoded current date, with argument as the last parameter, as
            // CheckLicense reads it back by key. It returns 1 if the write fails, otherwise 0.
            string dateString = LicenseStorage.EncodeCurrentDate();
            bool flag = !LicenseStorage.WriteValue("", dateString, argument);
            int result5;
            if (flag)
            {
                result5 = 1;
            }
            else
            {
                result5 = 0;
            }
            return result5;
        }
        else if (action == LicenseAction.CheckDeploymentRecord)
        {
            // With no argument it only reports whether the fixed record exists (0 yes, 1 no). With
            // an argument it stores the encoded argument under that record name (0 written, 1
            // failed).
            if (string.IsNullOrEmpty(argument))
            {
                bool flag2 = LicenseStorage.ValueExists("EE64F156-5526-475F-9B50-6D3F069911E5");
                int result6;
                if (flag2)
                {
                    result6 = 0;
                }
                else
                {
                    result6 = 1;
                }
                return result6;
            }
            else
            {
                string encodedKey = LicenseStorage.EncodeKey(argument);
                bool flag2 = LicenseStorage.WriteValue("", encodedKey, "EE64F156-5526-475F-9B50-6D3F069911E5");
                int result7;
                if (flag2)
                {
                    result7 = 0;
                }
                else
                {
                    result7 = 1;
                }
                return result7;
            }
        }
        return 2;
    }
    /// <summary>
    /// Checks are made in order and the first failure decides the code: 3 bad signature, 4 neither
    /// evaluation nor product license, 5 deactivated on this machine, 6 bound to another machine, 8
    /// save failed, 0 saved.
    /// </summary>
    private static int ActivateLicense(CryptoLicense license)
    {
        if (!license.ValidateSignature())
        {
            return 3;
        }
        // Evaluation licenses pass even when IsProductLicense is false.
        if (!license.IsEvaluationLicense() && !license.IsProductLicense)
        {
            return 4;
        }
        if (license.HasMachineCode)
        {
            if (license.MachineCodeMatches)
            {
                // This uses the live Status, while the Deactivate and WriteInfoFile actions read
                // CachedStatus.
                if (license.Status == StatusDeactivated)
                {
                    return 5;
                }
            }
            else
            {
                return 6;
            }
        }
        // Only licenses with an expiry date get a date record, and it is written before the
        // license is saved.
        if (license.HasDateExpires)
        {
            LicenseManager.CheckLicense(license.ExpiryKey, true);
        }
        if (license.Save())
        {
            return 0;
        }
        return 8;
    }
    /// <summary>
    /// Maps the license's machine state to an ActivationError. Only Valid gives None, and any state
    /// not listed gives MachineStateUnknown.
    /// </summary>
    private static ActivationError GetMachineError(CryptoLicense license)
    {
        ActivationError result = ActivationError.None;
        switch (license.GetMachineState())
        {
            case CryptoLicense.MachineState.Valid:
                break;
            case CryptoLicense.MachineState.Changed:
                result = ActivationError.MachineMismatch;
                break;
            case CryptoLicense.MachineState.Invalid:
                result = ActivationError.MachineInvalid;
                break;
            default:
                result = ActivationError.MachineStateUnknown;
                break;
        }
        return result;
    }
    /// <summary>
    /// Returns an ActivationError as an int, and the Validate branch shifts it into the high word.
    /// A machine-state problem is returned without checking status, and a valid status gives 0
    /// unless the special case below applies.
    /// </summary>
    private static int ValidateOnline(CryptoLicense license)
    {
        license.OpenServiceSession();
        ActivationError error = LicenseManager.GetMachineError(license);
        if (error == ActivationError.None)
        {
            LogicNP.CryptoLicensing.LicenseStatus status = license.Status;
            if (status == LogicNP.CryptoLicensing.LicenseStatus.Valid || status == StatusNonBlocking)
            {
                // A valid license with no machine code that is not floating is deactivated in a
                // fresh session and reported as 10.
                if (!license.HasMachineCode && !license.ActivationsAreFloating)
                {
                    license.CloseServiceSession();
                    license.OpenServiceSession();
                    license.Deactivate();
                    return 10;
                }
            }
            else if (license.IsLicenseDisabledInService())
            {
                error = ActivationError.LicenseDisabled;
            }
            else if ((status & StatusActivationFailed) != 0)
            {
                // The exception recorded for the activation-failed status decides the error.
                // Network failures are told apart from a limit message, which is matched
                // case-insensitively at the start of the text.
                System.Exception statusException = license.GetStatusException(StatusActivationFailed);
                if (statusException is System.Net.WebException)
                {
                    error = ActivationError.NetworkError;
                }
                else if (statusException.Message.ToLower().StartsWith("activation limit reached"))
                {
                    error = ActivationError.ActivationLimitReached;
                }
                else
                {
                    error = ActivationError.ActivationFailed;
                }
            }
            else
            {
                // Reached when the status is neither valid, disabled in the service, nor marked
                // with StatusActivationFailed.
                error = ActivationError.ValidationFailed;
            }
        }
        license.CloseServiceSession();
        return (int)error;
    }

    #endregion
}
