using System;

namespace TordeZo.Media
{
    /// <summary>
    /// AGC
    /// </summary>
    internal class GainController
    {
        /// <summary>
        /// Initialize AGC
        /// </summary>
        public void Initialize(double sampleRate, double startGainLog, bool isFloat)
        {
            sigmaSquare = 0;
            SetGainLog(startGainLog);
            // One-pole smoothing coefficient for a 0.4 Hz corner. At 48000 Hz it is about 0.99995,
            // which gives a level estimate that changes slowly.
            coefficient = Math.Exp(-2 * Math.PI * 0.4 / sampleRate);
            // The AGC gain ceiling is 200 dB for float input and 80 dB otherwise.
            maxGain = isFloat ? 1e10 : 1e+4;
        }

        /// <summary>
        /// AGC
        /// </summary>
        /// <param name="value">Value before AGC</param>
        /// <returns>Value after AGC</returns>
        public double Process(double value)
        {
            double sample = value;
            if (IsEnabled())
            {
                // Exponential moving average of the signal power, used as the level estimate.
                sigmaSquare = coefficient * sigmaSquare + (1 - coefficient) * Math.Pow(sample, 2);
                // The floor of 1e-15 keeps the Sqrt below nonzero, so silence cannot divide by
                // zero.
                sigmaSquare = (float)Math.Max(sigmaSquare, 1e-15);
                // The target RMS is 0.1 (-20 dBFS). The gain is the target divided by the measured
                // RMS, capped at maxGain.
                SetGainLinear(Math.Min(0.1 / Math.Sqrt(sigmaSquare), maxGain));
                value = sample * (float)GetGainLinear();
            }
            else
            {
                value *= (float)GetGainLinear();
                // In manual mode, a sample that would exceed 1 lowers the stored gain so that this
                // sample lands exactly at 1. The gain stays lowered for later samples. Only
                // positive overshoot is checked.
                if (value > 1)
                {
                    SetGainLinear(GetGainLinear() / value);
                    value = sample * (float)GetGainLinear();
                }
            }
            return value;
        }

        /// <summary>
        /// Check if AGC is turned on
        /// </summary>
        /// <returns>AGC turned on?</returns>
        public bool IsEnabled()
        {
            return enabled;
        }

        /// <summary>
        /// Turn AGC on/off
        /// </summary>
        /// <param name="value">AGC turned on?</param>
        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        /// <summary>
        /// Get current gain as linear factor
        /// </summary>
        /// <returns>Gain as linear factor</returns>
        public double GetGainLinear()
        {
            // dB to linear: 20 dB gives a factor of 10.
            return Math.Pow(10, GetGainLog() / 20);
        }

        /// <summary>
        /// Set gain by linear factor
        /// </summary>
        /// <param name="value">Gain as linear factor</param>
        public void SetGainLinear(double value)
        {
            SetGainLog(20 * Math.Log10(value));
        }

        /// <summary>
        /// Get current gain in dB
        /// </summary>
        /// <returns>Gain in dB</returns>
        public double GetGainLog()
        {
            return gainLog;
        }

        /// <summary>
        /// Set gain by dB value
        /// </summary>
        /// <param name="value">Gain in dB</param>
        public void SetGainLog(double value)
        {
            gainLog = value;
        }

        /// <summary>
        /// Get maximum AGC gain in dB
        /// </summary>
        /// <returns>Maximum AGC gain in dB</returns>
        public double GetMaxGainLog()
        {
            return 20 * Math.Log10(maxGain);
        }

        private double coefficient; // AGC coefficient
        private double maxGain; // Max linear gain
        private double sigmaSquare; // AGC "sigma square"
    
        private bool enabled;
        private double gainLog; // Gain in log format (dB)
    }

}
