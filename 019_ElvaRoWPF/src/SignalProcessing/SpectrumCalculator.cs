using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Windows;
using ElvaRo.MathCore;
using ElvaRo.Licensing;

namespace ElvaRo.WPF.SignalProcessing
{
  /// <summary>
  /// Class for calculating spectrum from time domain samples.
  /// </summary>
  public sealed class SpectrumCalculator : FrameworkElement, IWeakEventListener, IDisposable
  {
    /// <summary>
    /// Cached validation result. Validation is retried only while this is false or after the
    /// deployment key has changed.
    /// </summary>
    bool m_bLicenseValid = false;
    /// <summary>
    /// Serialises writers of the static deployment key and its changed flag.
    /// </summary>
    static object s_oDeploymentKeyLock = new object();
    internal static string s_sDeploymentKey = string.Empty;
    internal static bool s_bDeploymentKeyChanged = false;
    /// <summary>
    /// Holds int.MinValue until validation or a weak event supplies a status. It is volatile so
    /// readers outside the lock see the latest write.
    /// </summary>
    [NonSerialized] volatile int m_iLicenseStatus = int.MinValue;
    [NonSerialized] object m_oLicenseStatusLock = new object();

    /// <summary>
    /// A null or empty key is stored without checking. A non-empty key must pass IsDeployable,
    /// otherwise ArgumentException is thrown and the stored key is left as it was.
    /// </summary>
    public static void SetDeploymentKey(string deploymentKey)
    {
      lock (s_oDeploymentKeyLock) {
        if (!string.IsNullOrEmpty(deploymentKey) && !LicenseChecker.IsDeployable(deploymentKey)) {
          throw new ArgumentException("License deployment key required");
        }

        s_sDeploymentKey = deploymentKey;
        // Flagging the change makes the next licenseValidate call on any instance revalidate, even
        // one already marked valid.
        s_bDeploymentKeyChanged = true;
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public SpectrumCalculator()
    {
      // Subscribes through the weak event manager, so status updates reach this instance without
      // the manager keeping it alive.
      CustomWeakEventManager.AddListener(this);
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~SpectrumCalculator()
    {
      // Runs only when Dispose was not called, because Dispose suppresses finalization.
      CustomWeakEventManager.RemoveListener(this);

      if (m_oMKLObject != null) {
        m_oMKLObject.Dispose();
        m_oMKLObject = null;
      }
    }

    /// <summary>
    /// Every received event overwrites the licence status with Data1. Returning true reports the
    /// event as handled.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      CustomDataEventArgs args = e as CustomDataEventArgs;

      lock (m_oLicenseStatusLock) {
        m_iLicenseStatus = args.Data1;
      }

      return true;
    }

    /// <summary>
    /// Validate license if needed.
    /// </summary>
    private bool licenseValidate(out int status)
    {
      // Status starts from the last known value, so callers get it even when no revalidation
      // happens below.
      status = m_iLicenseStatus;

      // Validation runs on first use, after a failed result, or after a key change. Once it
      // succeeds, later calls reuse the cached result.
      if (!m_bLicenseValid || s_bDeploymentKeyChanged) {
        bool designMode = (System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime);
        CustomLicense license = null;

        // Any exception while reading the resource or validating is swallowed. The licence then
        // stays null and the result below is false.
        try {
          string resource = StaticTools.AssemblySimpleName + ".Resources.DoNotRemove.plh";

          byte[] data;
          using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)) {
            using (BinaryReader reader = new BinaryReader(stream)) {
              data = reader.ReadBytes((int)reader.BaseStream.Length);
            }
          }

          license = LicenseChecker.Validate(GetType(), new LicenseInstance(this, s_sDeploymentKey, designMode), data, out status, out DateTime expiryTime, ref pubKey, null, false);

          lock (m_oLicenseStatusLock) {
            m_iLicenseStatus = status;
          }
        } catch {
        }

        // The flag is static, so the first instance to validate after a key change clears it for
        // all instances.
        s_bDeploymentKeyChanged = false;
        // A valid result needs both a returned licence and a non-zero byte at index 14 of the
        // public key.
        if (pubKey[14] > 0) {
          m_bLicenseValid = (license != null);
        } else {
          m_bLicenseValid = false;
        }
      }

      return m_bLicenseValid;
    }

    /// <summary>
    ///  Calculate power spectrum from the samples using overlapping FFT window.
    /// </summary>
    /// <param name="samples">Time domain samples</param>
    /// <param name="fftWindowLength">Number of samples per exectued FFT window.. Must be power of 2. </param>
    /// <param name="overlapPercent">How large portion of FFT window overlaps with the next window (0-100%).</param>
    /// <param name="fftData">Power spectrum array</param>
    /// <param name="processedSampleCount">How many samples were processed in total.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool PowerSpectrumOverlapped(double[] samples, int fftWindowLength, double overlapPercent, out double[] fftData, out int processedSampleCount)
    {
      fftData = new double[0];
      processedSampleCount = 0;

      bool result = true;

      int sampleLen = samples.Length;
      int fftLen = fftWindowLength;

      // Input shorter than the window is treated as one window covering all of it.
      if (sampleLen < fftLen) {
        fftLen = sampleLen;
      }

      // A zero window would give no step through the samples.
      if (fftLen < 0 || fftWindowLength == 0)
      {
        return false;
      }

      fftData = new double[fftLen];

      // Clamping to 0..99 keeps jump at least 1 whenever fftLen is at least 1. Example: fftLen 100
      // at 99 percent gives overlap 99 and jump 1.
      if (overlapPercent < 0) {
        overlapPercent = 0;
      }
      if (overlapPercent > 99) {
        overlapPercent = 99;
      }

      double[] sampleIn = new double[fftLen];
      double[] sampleOut = new double[fftLen];
      // Truncates toward zero. Example: fftLen 1000 at 33.3 percent gives overlap 333 and jump
      // 667.
      int overlap = (int)((overlapPercent / 100.0) * fftLen);
      int jump = fftLen - overlap;
      int i = -1;
      int o = 0;

      while (i < sampleLen - 1) {
        // Stops before a window would read past the end of samples.
        if (o > sampleLen - fftLen) {
          break;
        }

        Array.Copy(samples, o, sampleIn, 0, fftLen);

        // A failed window clears result but the loop goes on, so later windows are still
        // accumulated.
        if (m_oMKLObject.Math().FFTCalculateForward(sampleIn, out sampleOut) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
          result = false;
        }

        sampleOut = m_oMKLObject.Math().VectorAbs(fftLen, sampleOut);
        // Magnitudes are added into fftData across windows, not averaged.
        m_oMKLObject.Math().VectorAdd(fftLen, sampleOut, fftData, fftData);

        i = o + fftLen - 1;
        o += jump;
      }

      processedSampleCount = i;

      int status;

      // When the licence is invalid or status is positive, output becomes zeros of length
      // processedSampleCount, not fftLen. The return value does not change.
      if (!licenseValidate(out status)) {
        fftData = new double[processedSampleCount];
      }

      if (status > 0) {
        fftData = new double[processedSampleCount];
      }

      return result;
    }

    /// <summary>
    ///  Calculate power spectrum from the samples using overlapping FFT window.
    /// </summary>
    /// <param name="samples">Time domain samples</param>
    /// <param name="fftWindowLength">Number of samples per exectued FFT window.. Must be power of 2. </param>
    /// <param name="overlapPercent">How large portion of FFT window overlaps with the next window (0-100%).</param>
    /// <param name="fftData">Power spectrum array</param>
    /// <param name="processedSampleCount">How many samples were processed in total.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool PowerSpectrumOverlapped(float[] samples, int fftWindowLength, double overlapPercent, out float[] fftData, out int processedSampleCount)
    {
      fftData = new float[0];
      processedSampleCount = 0;

      bool result = true;

      int sampleLen = samples.Length;
      int fftLen = fftWindowLength;
      if (sampleLen < fftLen) {
        fftLen = sampleLen;
      }

      if (fftLen < 0 || fftWindowLength == 0) {
        return false;
      }

      fftData = new float[fftLen];

      if (overlapPercent < 0) {
        overlapPercent = 0;
      }
      if (overlapPercent > 99) {
        overlapPercent = 99;
      }

      float[] sampleIn = new float[fftLen];
      float[] sampleOut = new float[fftLen];
      int overlap = (int)((overlapPercent / 100.0) * fftLen);
      int jump = fftLen - overlap;
      int i = -1;
      int o = 0;

      while (i < sampleLen - 1) {
        if (o > sampleLen - fftLen) {
          break;
        }

        Array.Copy(samples, o, sampleIn, 0, fftLen);

        if (m_oMKLObject.Math().FFTCalculateForward(sampleIn, out sampleOut) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
          result = false;
        }

        sampleOut = m_oMKLObject.Math().VectorAbs(fftLen, sampleOut);
        m_oMKLObject.Math().VectorAdd(fftLen, sampleOut, fftData, fftData);

        i = o + fftLen - 1;
        o += jump;
      }

      processedSampleCount = i;

      int status;

      if (!licenseValidate(out status)) {
        fftData = new float[processedSampleCount];
      }

      if (status > 0) {
        fftData = new float[processedSampleCount];
      }

      return result;
    }

    /// <summary>
    /// Calculate forward Fourier transform of the time domain samples.
    /// </summary>
    /// <param name="samples">Time domain samples.</param>
    /// <param name="fftData">Complex double precision floating point number array consisting of interleaved real and imaginary parts.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool CalculateForward(double[] samples, out double[] fftData)
    {
      if (m_oMKLObject.Math().FFTCalculateForward(samples, out fftData) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
        fftData = new double[0];
        return false;
      }

      // A null transform result is replaced by an empty array so its length can be read safely.
      fftData = fftData != null ? fftData : new double[0];
      int len = fftData != null ? fftData.Length : 0;

      int status;

      // Blanked output keeps the transform length, and the method still returns true.
      if (!licenseValidate(out status)) {
        fftData = new double[len];
      }

      if (status > 0) {
        fftData = new double[len];
      }

      return true;
    }

    /// <summary>
    /// Calculate forward Fourier transform of the time domain samples.
    /// </summary>
    /// <param name="samples">Time domain samples.</param>
    /// <param name="fftData">Complex double precision floating point number array consisting of interleaved real and imaginary parts.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool CalculateForward(float[] samples, out float[] fftData)
    {
      if (m_oMKLObject.Math().FFTCalculateForward(samples, out fftData) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
        fftData = new float[0];
        return false;
      }

      fftData = fftData != null ? fftData : new float[0];
      int len = fftData != null ? fftData.Length : 0;

      int status;

      if (!licenseValidate(out status)) {
        fftData = new float[len];
      }

      if (status > 0) {
        fftData = new float[len];
      }

      return true;
    }

    /// <summary>
    /// Calculate backward Fourier transform of the complex fft data.
    /// </summary>
    /// <param name="fftData">Complex double precision floating point number array consisting of interleaved real and imaginary parts.</param>
    /// <param name="samples">Time domain output samples back calculated based on the <paramref name="fftData"/>.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool CalculateBackward(double[] fftData, out double[] samples)
    {
      if (m_oMKLObject.Math().FFTCalculateBackward(fftData, out samples) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
        samples = new double[0];
        return false;
      }

      samples = samples != null ? samples : new double[0];
      int len = samples != null ? samples.Length : 0;

      int status;

      if (!licenseValidate(out status)) {
        samples = new double[len];
      }

      if (status > 0) {
        samples = new double[len];
      }

      return true;
    }

    /// <summary>
    /// Calculate backward Fourier transform of the complex fft data.
    /// </summary>
    /// <param name="fftData">Complex double precision floating point number array consisting of interleaved real and imaginary parts.</param>
    /// <param name="samples">Time domain output samples back calculated based on the <paramref name="fftData"/>.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool CalculateBackward(float[] fftData, out float[] samples)
    {
      if (m_oMKLObject.Math().FFTCalculateBackward(fftData, out samples) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
        samples = new float[0];
        return false;
      }

      samples = samples != null ? samples : new float[0];
      int len = samples.Length;

      int status;

      if (!licenseValidate(out status)) {
        samples = new float[len];
      }

      if (status > 0) {
        samples = new float[len];
      }

      return true;
    }

    /// <summary>
    /// Calculate the power spectrum of the samples.
    /// </summary>
    /// <param name="samples">Time domain samples array.</param>
    /// <param name="fftData">Power spectrum array.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool PowerSpectrum(double[] samples, out double[] fftData)
    {
      if (m_oMKLObject.Math().FFTCalculateForward(samples, out fftData) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
        fftData = new double[0];
        return false;
      }

      fftData = fftData != null ? fftData : new double[0];
      int len = fftData.Length;

      fftData = m_oMKLObject.Math().VectorAbs(len, fftData);
      // VectorAbs may yield null, so the length is recomputed from the guarded array.
      fftData = fftData != null ? fftData : new double[0];
      len = fftData.Length;

      int status;

      if (!licenseValidate(out status)) {
        fftData = new double[len];
      }

      if (status > 0) {
        fftData = new double[len];
      }

      return true;
    }

    /// <summary>
    /// Calculate the power spectrum of the samples.
    /// </summary>
    /// <param name="samples">Time domain samples array.</param>
    /// <param name="fftData">Power spectrum array.</param>
    /// <returns>true if successfully calculated, false otherwise</returns>
    public bool PowerSpectrum(float[] samples, out float[] fftData)
    {
      if (m_oMKLObject.Math().FFTCalculateForward(samples, out fftData) != MathCore.MathCore.FFTStatus.FFTStatus_OK) {
        fftData = new float[0];
        return false;
      }

      fftData = fftData != null ? fftData : new float[0];
      int len = fftData.Length;
      fftData = m_oMKLObject.Math().VectorAbs(len, fftData);

      fftData = fftData != null ? fftData : new float[0];
      len = fftData.Length;

      int status;

      if (!licenseValidate(out status)) {
        fftData = new float[len];
      }

      if (status > 0) {
        fftData = new float[len];
      }

      return true;
    }

    /// <summary>
    /// Release resources.
    /// </summary>
    public void Dispose()
    {
      // Finalization is suppressed first. The null check below makes repeated calls do nothing.
      GC.SuppressFinalize(this);

      if (m_oMKLObject != null) {
        m_oMKLObject.Dispose();
        m_oMKLObject = null;
      }
    }

    /// <summary>
    /// Each instance creates its own math object at construction, and this instance owns it until
    /// Dispose or finalization.
    /// </summary>
    MKLObject m_oMKLObject = new MKLObject();
    [NonSerialized] byte[] pubKey = StaticTools.CreateFeatureNumbersArray();
  };
}
