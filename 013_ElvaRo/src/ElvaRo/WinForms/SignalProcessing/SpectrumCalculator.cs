using ElvaRo.MathCore;
using System;
using System.Runtime.CompilerServices;
using ElvaRo.Licensing;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.ComponentModel.Design;

namespace ElvaRo.WinForms.SignalProcessing
{
    // ElvaRo.Core holds a global LicenseManager; this name means the framework's one.
    using LicenseManager = System.ComponentModel.LicenseManager;

    /// <summary>
    /// Spectrum calculator.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Spectrum calculator.")]
    public sealed class SpectrumCalculator : System.ComponentModel.Component
    {
        #region Static optimizations
        internal static string DeploymentKey = string.Empty;

        /// <summary>
        /// If set to true the license is validated again on the next license check.
        /// </summary>
        internal static bool HasDeploymentKeyChanged = false;

        /// <summary>
        /// Sets the key that is required for running the application on any other platform other than development machine.
        /// </summary>
        /// <param name="deploymentKey">Your deployment key.</param>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // Holding the lock keeps the key and the change flag consistent with each other when
            // several threads set a key at once.
            lock (SetDeploymentKeyLock)
            {
                // A null or empty key is accepted without validation, which clears any key set
                // before.
                if ((!string.IsNullOrEmpty(deploymentKey)) && (!LicenseChecker.IsDeployable(deploymentKey)))
                {
                    throw new System.ArgumentException("Wrong deployment key provided.");
                }
                DeploymentKey = deploymentKey;
                // Forces the next licensecheck on any instance to validate again, even after an
                // earlier success.
                HasDeploymentKeyChanged = true;
            }
        }
        private static object SetDeploymentKeyLock = new object();
        #endregion

        /// <summary>
        /// Is license ok state.
        /// </summary>
        bool m_bLicenseOk = false;
        /// <summary>
        /// This field and the other NonSerialized fields are not serialized, so a deserialized
        /// instance has no subscription, state buffer or lock object.
        /// </summary>
        [NonSerialized]
        private Action<object, CustomDataEventArgs> subscriber;
        private MathCore.MKLObject m_mkl = new MathCore.MKLObject();
        [NonSerialized]
        private byte[] n_bField = InternalUtils.CreateLicenseBuffer();
        /// <summary>
        /// Starts at int.MinValue, which is not greater than zero, so results are not blanked on
        /// this value alone until a check or licence notification sets it.
        /// </summary>
        [NonSerialized]
        private volatile int n_deploy = int.MinValue;
        [NonSerialized]
        private object n_lock = new object();


        /// <summary>
        /// Creates new SpectrumCalculator instance.
        /// </summary>
        public SpectrumCalculator()
        {
           // The delegate is kept in a field so the finalizer can unsubscribe the same instance.
           subscriber = new Action<object, CustomDataEventArgs>(FCC_LicenseChanged);
           ElvaRo.Licensing.CustomWeakEventAggregator.Subscribe(subscriber);
       }


        /// <summary>
        /// Also runs when Dispose is never called, so the licence subscription and native math
        /// object are still released.
        /// </summary>
        ~SpectrumCalculator()
        {
           ElvaRo.Licensing.CustomWeakEventAggregator.Unsubscribe(subscriber);
           if (m_mkl != null) { m_mkl.Dispose(); m_mkl = null; }
        }


        /// <summary>
        /// Set data when license option is changed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void FCC_LicenseChanged(object sender, CustomDataEventArgs e)
        {
           // Licence notifications can arrive on another thread, so the write takes the same lock
           // as the check.
           lock (n_lock) { n_deploy = e.Data1; }
        }


        /// <summary>
        /// Does license check
        /// </summary>
        /// <returns>bool</returns>
        private bool licensecheck(out int someCounter)
        {
            // Returns the latest notified value even when the cached result is reused and no
            // validation runs.
            someCounter = n_deploy;
            // Validation runs only until it succeeds once, or again after a key change; later
            // calls return the cached flag.
            if (m_bLicenseOk == false || HasDeploymentKeyChanged == true)
            {
                bool designTime = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
                ElvaRo.Licensing.CustomLicense? lic = null;
                // Any failure while reading the resource or validating is swallowed, leaving lic
                // null so the check reports false.
                try
                {
                    #pragma warning disable CS8604
                    string lkey = InternalUtils.ResourcePrefix + stkic.xhmxz(25217);
                  
                    byte[] lstream;
                    using (Stream resource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(lkey))
                    {
                        using (BinaryReader binaryReader = new BinaryReader(resource))
                        {
                            lstream = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
                        }
                    }
                    DateTime expirationDate;
                    lic = ElvaRo.Licensing.LicenseChecker.Validate(this.GetType(), new LicenseInstance(this, DeploymentKey, designTime), lstream, out someCounter, out expirationDate, ref n_bField, null, false);
                    lock (n_lock) { n_deploy = someCounter; }
                }
                catch { }
                // Cleared even when validation threw, so a bad key is not retried on every call.
                HasDeploymentKeyChanged = false;
        
                // Success needs both a non-zero byte in the state buffer that Validate fills and a
                // returned licence.
                if (n_bField[7] > 0)
                {
                    if (lic == null)
                    {
                        m_bLicenseOk = false;
                    }
                    else
                    {
                        m_bLicenseOk = true;
                    }
                }
                else { m_bLicenseOk = false; }
            }
            return m_bLicenseOk;
        }


        /// <summary>
        /// Calculates power spectrum using overlapping window method.
        /// </summary>
        /// <param name="samples">Sample array to be used for spectrum calculation.</param>
        /// <param name="fftWindowLength">Window length / order.</param>
        /// <param name="overlapPercent">Overlapping percent in range of [0,99]%</param>
        /// <param name="fftData">This array is filled with calculated FFT power values.</param>
        /// <param name="processedSampleCount">Processed number of samples. This tells how many samples were taken from samples array.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool PowerSpectrumOverlapped(double[] samples, int fftWindowLength, double overlapPercent, out double[] fftData, out int processedSampleCount)
        {
            fftData = new double[0];
            processedSampleCount = 0;

            bool status = true;

            int sampleCount = samples.Length;
            int order = fftWindowLength;
            // The window is cut down to the sample count, so a short input gives one window that
            // covers all samples.
            if (sampleCount < order)
            {
                order = sampleCount;
            }

            // Reached for a zero or negative fftWindowLength, which would give no step through the
            // samples; fftData is then left as an empty array.
            if (order < 0 || fftWindowLength == 0)
            {
                return false;
            }

            fftData = new double[order];

            if (overlapPercent < 0)
            {
                overlapPercent = 0.0;
            }
            // Limited to 99% so the step stays at least one sample for windows of 100 samples or
            // more.
            if (overlapPercent > 99)
            {
                overlapPercent = 99;
            }

            double[] sampleArray = new double[order];
            double[] resFFTData = new double[order];

            // Example: order 1024 at 50% gives 512 overlapped samples and a step of 512.
            int overlappedSamplesCount = (int)((overlapPercent / 100.0) * order);
            int allSamplesCount = order - overlappedSamplesCount;

            int sampleNum = -1;
            int lastSampleIndex = 0;

            // The loop stops on sampleNum, the index of the last sample read. Example: 2048
            // samples, order 1024, 50% gives three windows (at 0, 512 and 1024) and
            // processedSampleCount 2047.
            while (sampleNum < (sampleCount - 1))
            {
                if (lastSampleIndex > (sampleCount - order))
                {
                    // Do not take incomplete sample arrays.
                    break;
                }

                Array.Copy(samples, lastSampleIndex, sampleArray, 0, order);
                if (m_mkl.Math().FFTCalculateForward(sampleArray, out resFFTData) != MathCore.MathCore.FFTStatus.FFTStatus_OK)
                {
                    status = false;
                }

                // The forward FFT output is replaced by its magnitudes before being added to the
                // running sum.
                resFFTData = m_mkl.Math().VectorAbs(order, resFFTData);

                // Adds in place into fftData, which starts as zeros of length order.
                m_mkl.Math().VectorAdd(order, resFFTData, fftData, fftData);

                sampleNum = lastSampleIndex + order - 1;
                lastSampleIndex += allSamplesCount;
            }

            // The index of the last sample read.
            processedSampleCount = sampleNum;


            // When the licence check fails, the result becomes a zero array with
            // processedSampleCount elements, not order elements. The status value returned is not
            // affected.
            if (!licensecheck(out var lic))
            {
                fftData = new double[processedSampleCount];
            }

            // A positive counter from the licence check also blanks the result, even when the
            // check passed.
            if (lic > 0)
            {
                fftData = new double[processedSampleCount];
            }



            return status;
        }


        /// <summary>
        /// Calculates power spectrum using overlapping window method.
        /// </summary>
        /// <param name="samples">Sample array to be used for spectrum calculation.</param>
        /// <param name="fftWindowLength">Window length / order.</param>
        /// <param name="overlapPercent">Overlapping percent in range of [0,99]%</param>
        /// <param name="fftData">This array is filled with calculated FFT power values.</param>
        /// <param name="processedSampleCount">Processed number of samples. This tells how many samples were taken from samples array.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool PowerSpectrumOverlapped(float[] samples, int fftWindowLength, double overlapPercent, out float[] fftData, out int processedSampleCount)
        {
            fftData = new float[0];
            processedSampleCount = 0;

            bool status = true;

            int sampleCount = samples.Length;
            int order = fftWindowLength;
            if (sampleCount < order)
            {
                order = sampleCount;
            }

            if (order < 0 || fftWindowLength == 0)
            {
                return false;
            }

            fftData = new float[order];

            if (overlapPercent < 0)
            {
                overlapPercent = 0.0;
            }
            if (overlapPercent > 99)
            {
                overlapPercent = 99;
            }

            float[] sampleArray = new float[order];
            float[] resFFTData = new float[order];

            int overlappedSamplesCount = (int)((overlapPercent / 100.0) * order);
            int allSamplesCount = order - overlappedSamplesCount;

            int sampleNum = -1;
            int lastSampleIndex = 0;

            while (sampleNum < (sampleCount - 1))
            {
                if (lastSampleIndex > (sampleCount - order))
                {
                    // Do not take incomplete sample arrays.
                    break;
                }

                Array.Copy(samples, lastSampleIndex, sampleArray, 0, order);
                if (m_mkl.Math().FFTCalculateForward(sampleArray, out resFFTData) != MathCore.MathCore.FFTStatus.FFTStatus_OK)
                {
                    status = false;
                }

                resFFTData = m_mkl.Math().VectorAbs(order, resFFTData);

                m_mkl.Math().VectorAdd(order, resFFTData, fftData, fftData);

                sampleNum = lastSampleIndex + order - 1;
                lastSampleIndex += allSamplesCount;
            }

            processedSampleCount = sampleNum;




            if (!licensecheck(out var lic))
            {
                fftData = new float[processedSampleCount];
            }

            if (lic > 0)
            {
                fftData = new float[processedSampleCount];
            }



            return status;
        }


        /// <summary>
        /// Calculates forward FFT.
        /// </summary>
        /// <param name="samples">Sample array to be used for forward fft calculation.</param>
        /// <param name="fftData">This array is filled with calculated FFT data.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool CalculateForward(double[] samples, out double[] fftData)
        {
            MathCore.MathCore.FFTStatus status = m_mkl.Math().FFTCalculateForward(samples, out fftData);

            if (status != MathCore.MathCore.FFTStatus.FFTStatus_OK)
            {
                fftData = new double[0];
                return false;
            }

            // A null result from the math layer becomes an empty array, so callers never receive
            // null.
            fftData = fftData == null ? new double[0] : fftData;
            int processedsamplecount = fftData == null ? 0 : fftData.Length;
           if (!licensecheck(out var lic))
            {
               fftData = new double[processedsamplecount];
            }
            if (lic > 0)
            {
                fftData  = new double[processedsamplecount];
            }
             

            return true;
        }


        /// <summary>
        /// Calculates forward FFT.
        /// </summary>
        /// <param name="samples">Sample array to be used for forward fft calculation.</param>
        /// <param name="fftData">This array is filled with calculated FFT data.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool CalculateForward(float[] samples, out float[] fftData)
        {
            MathCore.MathCore.FFTStatus status = m_mkl.Math().FFTCalculateForward(samples, out fftData);

            if (status != MathCore.MathCore.FFTStatus.FFTStatus_OK)
            {
                fftData = new float[0];
                return false;
            }

            fftData = fftData == null ? new float[0] : fftData;
            int processedsamplecount = fftData == null ? 0 : fftData.Length;
           if (!licensecheck(out var lic))
            {
               fftData = new float[processedsamplecount];
            }
            if (lic > 0)
            {
               fftData = new float[processedsamplecount];
            }
            return true;
        }


        /// <summary>
        /// Calculates backward FFT.
        /// </summary>
        /// <param name="fftData">FFT data to be used for backward fft calculation.</param>
        /// <param name="samples">This array is filled with calculated FFT backward data.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool CalculateBackward(double[] fftData, out double[] samples)
        {
            MathCore.MathCore.FFTStatus status = m_mkl.Math().FFTCalculateBackward(fftData, out samples);

            if (status != MathCore.MathCore.FFTStatus.FFTStatus_OK)
            {
                samples = new double[0];
                return false;
            }

            samples = samples == null ? new double[0] : samples;
            int processedsamplecount = samples == null ? 0 : samples.Length;
           if (!licensecheck(out var lic))
            {
                samples = new double[processedsamplecount];
            }
            if (lic > 0)
            {
                samples = new double[processedsamplecount];
            }

            return true;
        }


        /// <summary>
        /// Calculates backward FFT.
        /// </summary>
        /// <param name="fftData">FFT data to be used for backward fft calculation.</param>
        /// <param name="samples">This array is filled with calculated FFT backward data.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool CalculateBackward(float[] fftData, out float[] samples)
        {
            MathCore.MathCore.FFTStatus status = m_mkl.Math().FFTCalculateBackward(fftData, out samples);

            if (status != MathCore.MathCore.FFTStatus.FFTStatus_OK)
            {
                samples = new float[0];
                return false;
            }

            samples = samples == null ? new float[0] : samples;
            int processedsamplecount = samples.Length;
           if (!licensecheck(out var lic))
            {
               samples = new float[processedsamplecount];
            }
            if (lic > 0)
            {
               samples = new float[processedsamplecount];
            }



            return true;
        }


        /// <summary>
        /// Calculates power spectrum.
        /// </summary>
        /// <param name="samples">Sample array to be used for spectrum calculation.</param>
        /// <param name="fftData">This array is filled with calculated FFT power values.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool PowerSpectrum(double[] samples, out double[] fftData)
        {
            MathCore.MathCore.FFTStatus status = m_mkl.Math().FFTCalculateForward(samples, out fftData);

            if (status != MathCore.MathCore.FFTStatus.FFTStatus_OK)
            {
                fftData = new double[0];
                return false;
            }

            fftData = fftData == null ? new double[0] : fftData;
            int processedsamplecount = fftData.Length;

            fftData = m_mkl.Math().VectorAbs(processedsamplecount, fftData);

            // Checked again because VectorAbs returns a new array that replaces the FFT output.
            fftData = fftData == null ? new double[0] : fftData;
            processedsamplecount = fftData.Length;

            if (!licensecheck(out var lic))
            {
                fftData = new double[processedsamplecount];
            }
            if (lic > 0)
            {
                fftData = new double[processedsamplecount];
            }

            return true;
        }


        /// <summary>
        /// Calculates power spectrum.
        /// </summary>
        /// <param name="samples">Sample array to be used for spectrum calculation.</param>
        /// <param name="fftData">This array is filled with calculated FFT power values.</param>
        /// <returns>Returns true on success and false on failure.</returns>
        public bool PowerSpectrum(float[] samples, out float[] fftData)
        {
            MathCore.MathCore.FFTStatus status = m_mkl.Math().FFTCalculateForward(samples, out fftData);

            if (status != MathCore.MathCore.FFTStatus.FFTStatus_OK)
            {
                fftData = new float[0];
                return false;
            }

            fftData = fftData == null ? new float[0] : fftData;
            int processedsamplecount = fftData.Length;

            fftData = m_mkl.Math().VectorAbs(processedsamplecount, fftData);

            fftData = fftData == null ? new float[0] : fftData;
            processedsamplecount = fftData.Length;
            if (!licensecheck(out var lic))
            {
                fftData = new float[processedsamplecount];
            }
            if (lic > 0)
            {
                fftData = new float[processedsamplecount];
            }

            return true;
        }


        // Disposing unmanaged resources...        
        protected override void Dispose(bool disposing)
        {
            // The null check together with nulling the field stops the finalizer from disposing
            // the native object a second time.
            if (disposing && m_mkl != null)
            {
                m_mkl.Dispose();
                m_mkl = null;
            }
            base.Dispose(disposing);
        }
    }
}
