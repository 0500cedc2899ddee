/*
 * Integer helpers for powers of two: building 2^n, testing whether a number is a power of two, and
 * taking a base-2 logarithm rounded up through a fixed comparison tree.
 */
namespace TordeZo.Media
{
    /// <summary>
    /// Tools
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Gets 2 ^ ... (int)
        /// </summary>
        /// <param name="exponent">
        /// Exponent (0 to 30 supported)
        /// </param>
        /// <return>2 ^ exponent</return>
        public static int Pow2(int exponent)
        {
            // An out-of-range exponent returns 0 instead of throwing. 31 is excluded because 1 <<
            // 31 is negative as an int.
            if (exponent < 0 || exponent > 30)
            {
                return 0;
            }
            return 1 << exponent;
        }

        /// <summary>
        /// Check if a number equals 2 ^ y
        /// </summary>
        public static bool IsPowerOf2(int number)
        {
            if (number <= 0)
            {
                return false;
            }
            // Subtracting 1 clears the lowest set bit and sets every bit below it, so the AND is
            // zero only when exactly one bit is set. For example, 16 & 15 = 0 gives true, while 12
            // & 11 = 8 gives false.
            return (number & (number - 1)) == 0;
        }

        /// <summary>
        /// Gets log2 of number
        /// </summary>
        /// <param name="number">The number to convert</param>
        /// <returns>log 2 (number) rounded to higher number</returns>
        public static int Log2(int number)
        {
            // A binary search over power-of-two thresholds, where each test is number <= 2^k, so
            // the result is the smallest k with 2^k >= number. For example, 1000 and 1024 give 10,
            // and 1025 gives 11.
            if (number <= 65536) // 16 bit
            {
                if (number <= 256) // 8 bit
                {
                    if (number <= 16) // 4 bit
                    {
                        if (number <= 4)
                        {
                            if (number <= 2)
                            {
                                if (number <= 1)
                                {
                                    // Zero and negative inputs also end here and return 0.
                                    return 0;
                                }
                                return 1;
                            }
                            return 2;
                        }
                        if (number <= 8)
                        {
                            return 3;
                        }
                        return 4;
                    }
                    if (number <= 64)
                    {
                        if (number <= 32)
                        {
                            return 5;
                        }
                        return 6;
                    }
                    if (number <= 128)
                    {
                        return 7;
                    }
                    return 8;
                }
                // Between 257 and 65536 the range splits at 4096 first, then at 1024 or 16384,
                // halving the remaining range at each step. For example, 3000 fails the 1024 and
                // 2048 tests and returns 12.
                if (number <= 4096) // 12 bit
                {
                    if (number <= 1024) // 10 bit
                    {
                        if (number <= 512)
                        {
                            return 9;
                        }
                        return 10;
                    }
                    if (number <= 2048)
                    {
                        return 11;
                    }
                    return 12;
                }
                if (number <= 16384) // 14 bit
                {
                    if (number <= 8192)
                    {
                        return 13;
                    }
                    return 14;
                }

                if (number <= 32768)
                {
                    return 15;
                }
                return 16;
            }
            if (number <= 16777216) // 24 bit
            {
                if (number <= 1048576) // 20 bit
                {
                    if (number <= 262144) // 18 bit
                    {
                        if (number <= 131072)
                        {
                            return 17;
                        }
                        return 18;
                    }
                    if (number <= 524288)
                    {
                        return 19;
                    }
                    return 20;
                }
                if (number <= 4194304) // 22 bit
                {
                    if (number <= 2097152)
                    {
                        return 21;
                    }
                    return 22;
                }

                if (number <= 8388608)
                {
                    return 23;
                }
                return 24;
            }
            if (number <= 268435456) // 28 bit
            {
                if (number <= 67108864) // 26 bit
                {
                    if (number <= 33554432)
                    {
                        return 25;
                    }
                    return 26;
                }

                if (number <= 134217728)
                {
                    return 27;
                }
                return 28;
            }
            if (number <= 1073741824) // 30 bit
            {
                if (number <= 536870912)
                {
                    return 29;
                }
                return 30;
            }
            // Anything above 2^30, up to int.MaxValue, returns 31.
            return 31; // 32 bit
        }
    }

}
