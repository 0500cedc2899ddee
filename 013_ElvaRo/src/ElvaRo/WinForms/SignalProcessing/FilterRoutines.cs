/*
 * Keeps one deployment key for the whole process, a license state for each instance, and a static
 * centered moving average. SetDeploymentKey stores the key under a lock and raises a shared
 * changed flag. IsLicensed validates again whenever the instance is not yet licensed or that flag
 * is set, and otherwise returns its cached result. The FIR and IIR filters each own an instance
 * and call IsLicensed before they accept coefficients.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

using IntPtr = System.IntPtr;
using Int16 = System.Int16;
using Int32 = System.Int32;

namespace ElvaRo.WinForms.SignalProcessing
{
    // ElvaRo.Core holds a global LicenseManager; this name means the framework's one.
    using LicenseManager = System.ComponentModel.LicenseManager;

    /// <summary>
    /// Provides access to some common signal processing routines.
    /// </summary>
    public class FilterRoutines
    {
        #region public static methods
        /// <summary>
        /// Sets deployment key for this library.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey)
        {
            lock (s_oDeployLock)
            {
                // A null or empty key skips the check and is stored as is. A non-empty key that
                // IsDeployable rejects throws, and the stored key and flag stay unchanged.
                if (string.IsNullOrEmpty(deploymentKey) == false && ElvaRo.Licensing.LicenseChecker.IsDeployable(deploymentKey) == false)
                    throw new ArgumentException(stkic.xhmxz(26579));
                // The key and the changed flag are written together under the lock, so that a
                // reader of the flag finds the new key.
                s_deploymentKey = deploymentKey;
                s_deploymentKeyChanged = true;
            } //lock(s_oDeployLock)
        } //SetDeploymentKey


        /// <summary>
        /// Creates a moving average vector from the given signal.
        /// </summary>
        /// <param name="values">Values of the signal.</param>
        /// <param name="windowLength">The length of the window in which the averaging is made.</param>
        /// <returns>The moving average of the signal.</returns>
        public static double[] MovingAverage(double[] values, int windowLength)
        {
            // A null input gives null, not an empty array.
            if (values == null)
                return null;

            // A window of 1, 0 or below returns the caller's own array, not a smoothed copy.
            if (windowLength <= 1)
                return values;

            int length = values.Length;

            // This is the half-width on each side. A window of 5 gives 2, and a window of 4 also
            // gives 2, so even windows span one sample more (5).
            int start_inx = (int)Math.Floor((double)windowLength / 2);

            int firstIndex;
            int lastIndex;

            double[] outputVector = new double[length];

            double sum = 0;

            firstIndex = 0;
            lastIndex = 0;

            for (int index = 0; index < length; index++)
            {
                sum = 0;
                // Near the ends the window is clipped to the array, so fewer samples are averaged
                // there.
                firstIndex = index - start_inx;
                if (firstIndex < 0)
                {
                    firstIndex = 0;
                }
                lastIndex = index + start_inx;
                if (lastIndex > length - 1)
                {
                    lastIndex = length - 1;
                }

                for (int j = firstIndex; j <= lastIndex; j++)
                {
                    sum += values[j];
                }

                // The divisor is the clipped count. For {1,2,3,4,5} with window 3, index 0
                // averages indexes 0..1 to get 1.5, and index 2 averages indexes 1..3 to get 3.
                outputVector[index] = sum / (lastIndex - firstIndex + 1);
            }

            return outputVector;
        } //MovingAverage
        #endregion

        #region static fields
        internal static string s_deploymentKey = "";
        internal static bool s_deploymentKeyChanged = false;
        static object s_oDeployLock = new object();
        #endregion
        #region internal methods
        internal bool IsLicensed(out int icode)
        {
            icode = this.m_licenseCode;
            // The changed flag is static, so the first instance to validate after a key change
            // clears it. Instances that were already licensed then keep their cached result.
            if (!this.m_licensed || FilterRoutines.s_deploymentKeyChanged)
            {
                bool run_mode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
                ElvaRo.Licensing.CustomLicense license = null;
                try
                {
                    // The whole embedded resource is read as the key bytes passed to Validate.
                    string text = InternalUtils.ResourcePrefix + stkic.xhmxz(26433);
                    byte[] key;
                    using (Stream stream = typeof(FilterRoutines).Assembly.GetManifestResourceStream(text))
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            key = reader.ReadBytes((int)reader.BaseStream.Length);
                        } // End of using
                    } // End of using
                    DateTime expireDate;
                    // m_licenseData is passed by ref, so Validate may rewrite the buffer that is
                    // read below.
                    license = ElvaRo.Licensing.LicenseChecker.Validate(base.GetType(), new ElvaRo.Licensing.LicenseInstance(this, FilterRoutines.s_deploymentKey, run_mode), key, out icode, out expireDate, ref this.m_licenseData, null, false);
                    lock (this.m_licenseLock)
                    {
                        this.m_licenseCode = icode;
                    } // End of lock
                }
                catch
                {
                }
                // The flag is cleared even when validation failed.
                FilterRoutines.s_deploymentKeyChanged = false;
                // Licensed only when byte 7 of the buffer is positive and Validate returned a
                // license.
                if (this.m_licenseData[7] > 0)
                    this.m_licensed = license != null;
                else
                    this.m_licensed = false;
            }
            return this.m_licensed;
        }
        #endregion
        private bool m_licensed;
        [NonSerialized]
        private byte[] m_licenseData = InternalUtils.CreateLicenseBuffer();
        [NonSerialized]
        private volatile int m_licenseCode = -2147483648;
        [NonSerialized]
        private object m_licenseLock = new object();
    } //FilterRoutines

} //namespace ElvaRo.WinForms.SignalProcessing
