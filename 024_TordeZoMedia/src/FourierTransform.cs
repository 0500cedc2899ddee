using System;

namespace TordeZo.Media
{
    /// <summary>
    /// Fast Fourier transform
    /// </summary>
    public static class FourierTransform
    {
        /// <summary>
        /// Transform direction
        /// </summary>
        public enum Direction
        {
            /// Time to frequency; the result is divided by the length
            Forward = 1,

            /// Frequency to time
            Backward = -1
        }

        /// <summary>
        /// In-place radix-2 FFT; the length must be a power of 2
        /// </summary>
        public static void FFT(Complex[] data, Direction direction)
        {
            int n = data.Length;
            if (!Tools.IsPowerOf2(n))
            {
                throw new ArgumentException("Data length must be a power of 2");
            }

            // Bit-reversal permutation
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j ^= bit;
                if (i < j)
                {
                    Complex t = data[i];
                    data[i] = data[j];
                    data[j] = t;
                }
            }

            // Butterflies
            for (int length = 2; length <= n; length <<= 1)
            {
                double angle = -(int)direction * 2 * Math.PI / length;
                double wRe = Math.Cos(angle);
                double wIm = Math.Sin(angle);
                for (int start = 0; start < n; start += length)
                {
                    double uRe = 1, uIm = 0;
                    for (int k = 0; k < length / 2; k++)
                    {
                        Complex a = data[start + k];
                        Complex b = data[start + k + length / 2];
                        double tRe = b.Re * uRe - b.Im * uIm;
                        double tIm = b.Re * uIm + b.Im * uRe;
                        data[start + k] = new Complex(a.Re + tRe, a.Im + tIm);
                        data[start + k + length / 2] = new Complex(a.Re - tRe, a.Im - tIm);
                        double nextRe = uRe * wRe - uIm * wIm;
                        uIm = uRe * wIm + uIm * wRe;
                        uRe = nextRe;
                    }
                }
            }

            if (direction == Direction.Forward)
            {
                for (int i = 0; i < n; i++)
                {
                    data[i] = new Complex(data[i].Re / n, data[i].Im / n);
                }
            }
        }
    }
}
