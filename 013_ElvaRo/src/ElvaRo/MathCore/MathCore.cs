using System;

namespace ElvaRo.MathCore
{
    /// <summary>
    /// Fourier transforms and vector routines for the signal tools.
    /// The forward transform of N real samples gives the full complex spectrum of N bins as 2N
    /// values, real and imaginary parts interleaved (bin k at indexes 2k and 2k + 1). It is not
    /// scaled: a cosine of amplitude A that makes k whole periods in N samples gives A * N / 2 at
    /// bins k and N - k. The backward transform takes such an array and returns the N real parts
    /// of its inverse, scaled by 1 / N, so backward(forward(x)) gives x again.
    /// </summary>
    internal sealed class MathCore
    {
        /// <summary>
        /// Result of a transform.
        /// </summary>
        public enum FFTStatus
        {
            /// <summary> the transform was calculated </summary>
            FFTStatus_OK = 0,
            /// <summary> the input was null, empty or of an odd length where pairs are needed </summary>
            FFTStatus_InvalidInput = 1
        }

        /// <summary>
        /// Calculates the forward transform of real samples.
        /// </summary>
        public FFTStatus FFTCalculateForward(double[] samples, out double[] fftData)
        {
            fftData = null;
            if (samples == null || samples.Length == 0)
                return FFTStatus.FFTStatus_InvalidInput;

            int n = samples.Length;
            double[] re = (double[])samples.Clone();
            double[] im = new double[n];
            Transform(re, im, false);

            fftData = new double[2 * n];
            for (int k = 0; k < n; k++)
            {
                fftData[2 * k] = re[k];
                fftData[2 * k + 1] = im[k];
            }
            return FFTStatus.FFTStatus_OK;
        }

        /// <summary>
        /// Calculates the forward transform of real samples in single precision.
        /// </summary>
        public FFTStatus FFTCalculateForward(float[] samples, out float[] fftData)
        {
            fftData = null;
            FFTStatus status = FFTCalculateForward(ToDouble(samples), out double[] result);
            if (status == FFTStatus.FFTStatus_OK)
                fftData = ToSingle(result);
            return status;
        }

        /// <summary>
        /// Calculates the backward transform of an interleaved complex spectrum.
        /// </summary>
        public FFTStatus FFTCalculateBackward(double[] fftData, out double[] samples)
        {
            samples = null;
            if (fftData == null || fftData.Length == 0 || fftData.Length % 2 != 0)
                return FFTStatus.FFTStatus_InvalidInput;

            int n = fftData.Length / 2;
            double[] re = new double[n];
            double[] im = new double[n];
            for (int k = 0; k < n; k++)
            {
                re[k] = fftData[2 * k];
                im[k] = fftData[2 * k + 1];
            }
            Transform(re, im, true);

            samples = new double[n];
            for (int i = 0; i < n; i++)
                samples[i] = re[i] / n;
            return FFTStatus.FFTStatus_OK;
        }

        /// <summary>
        /// Calculates the backward transform of an interleaved complex spectrum in single precision.
        /// </summary>
        public FFTStatus FFTCalculateBackward(float[] fftData, out float[] samples)
        {
            samples = null;
            FFTStatus status = FFTCalculateBackward(ToDouble(fftData), out double[] result);
            if (status == FFTStatus.FFTStatus_OK)
                samples = ToSingle(result);
            return status;
        }

        /// <summary>
        /// Returns the absolute values of the first n elements.
        /// </summary>
        public double[] VectorAbs(int n, double[] values)
        {
            double[] result = new double[n];
            for (int i = 0; i < n; i++)
                result[i] = Math.Abs(values[i]);
            return result;
        }

        /// <summary>
        /// Returns the absolute values of the first n elements.
        /// </summary>
        public float[] VectorAbs(int n, float[] values)
        {
            float[] result = new float[n];
            for (int i = 0; i < n; i++)
                result[i] = Math.Abs(values[i]);
            return result;
        }

        /// <summary>
        /// Writes a[i] + b[i] to result[i] for the first n elements; result may be a or b.
        /// </summary>
        public void VectorAdd(int n, double[] a, double[] b, double[] result)
        {
            for (int i = 0; i < n; i++)
                result[i] = a[i] + b[i];
        }

        /// <summary>
        /// Writes a[i] + b[i] to result[i] for the first n elements; result may be a or b.
        /// </summary>
        public void VectorAdd(int n, float[] a, float[] b, float[] result)
        {
            for (int i = 0; i < n; i++)
                result[i] = a[i] + b[i];
        }

        /// <summary>
        /// In-place discrete Fourier transform, exp(-2 pi i k n / N) forward and exp(+...) when
        /// inverse, unscaled. Lengths that are a power of two use the radix-2 algorithm, others
        /// the direct sum.
        /// </summary>
        private static void Transform(double[] re, double[] im, bool inverse)
        {
            int n = re.Length;
            double sign = inverse ? 1.0 : -1.0;
            if ((n & (n - 1)) != 0)
            {
                double[] outRe = new double[n];
                double[] outIm = new double[n];
                for (int k = 0; k < n; k++)
                {
                    double sumRe = 0, sumIm = 0;
                    for (int t = 0; t < n; t++)
                    {
                        // The index product is reduced modulo n first, so the angle stays small.
                        double angle = sign * 2 * Math.PI * ((long)k * t % n) / n;
                        double c = Math.Cos(angle), s = Math.Sin(angle);
                        sumRe += re[t] * c - im[t] * s;
                        sumIm += re[t] * s + im[t] * c;
                    }
                    outRe[k] = sumRe;
                    outIm[k] = sumIm;
                }
                Array.Copy(outRe, re, n);
                Array.Copy(outIm, im, n);
                return;
            }

            // bit-reversal permutation
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    double tr = re[i]; re[i] = re[j]; re[j] = tr;
                    double ti = im[i]; im[i] = im[j]; im[j] = ti;
                }
            }

            // butterflies
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = sign * 2 * Math.PI / len;
                for (int start = 0; start < n; start += len)
                {
                    for (int m = 0; m < len / 2; m++)
                    {
                        double wr = Math.Cos(angle * m), wi = Math.Sin(angle * m);
                        int a = start + m, b = a + len / 2;
                        double xr = re[b] * wr - im[b] * wi;
                        double xi = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - xr;
                        im[b] = im[a] - xi;
                        re[a] += xr;
                        im[a] += xi;
                    }
                }
            }
        }

        private static double[] ToDouble(float[] values)
        {
            if (values == null)
                return null;
            double[] result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = values[i];
            return result;
        }

        private static float[] ToSingle(double[] values)
        {
            float[] result = new float[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = (float)values[i];
            return result;
        }
    }
}
