using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Trader.Routines
{
    /// <summary>
    /// Class for technical indicators and analysis
    /// </summary>
    public class TechnicalAnalysisRoutines
    {
        #region Calculations with OHLC data

        /// <summary>
        /// Method for accumulation/distribution technical indicator.
        /// </summary>
        /// <param name="closeValues">Close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volumes of a given OHLC data series.</param>
        /// <returns>Returns the values for accumulation/distribution technical indicator values.</returns>
        public static double[] CalculateAccumulationDistribution(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes)
        {

            // The close series may be shorter than high, low and volume, but never longer; the
            // shorter series is taken to line up with the end of the others.
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || highValues.Length != volumes.Length)
                return null;

            // The result has one entry per close value, so its length is the close length, not the
            // high length.
            double[] result = new double[closeValues.Length];
            double accDis = 0;

            // Offset that lines close[i] up with the tail of the other series. For example, 10
            // highs and 8 closes give ind = 2, so close[0] pairs with high[2].
            int ind = highValues.Length - closeValues.Length;

            for (int i = 0; i < closeValues.Length; i++)
            {
                // A bar with no range would divide by zero. It repeats the running total instead
                // and leaves accDis unchanged.
                if ((highValues[i + ind] - lowValues[i + ind]) == 0)
                    result[i] = accDis;
                else
                {
                    // The money-flow multiplier is ((close - low) - (high - close)) / (high -
                    // low), which lies in [-1, 1]. For example, close 12, low 10, high 15 gives (2
                    // - 3) / 5 = -0.2, and that is scaled by the bar's volume.
                    double money = (closeValues[i] - lowValues[i + ind]
                        - (highValues[i + ind] - closeValues[i]))
                        / (highValues[i + ind] - lowValues[i + ind]) * volumes[i + ind];
                    result[i] = accDis + money;
                    // Only bars with a range move the running total. Result[i] always holds the
                    // total up to and including bar i.
                    accDis = result[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Method for calculating accumulative swing index values
        /// </summary>
        /// <param name="openValues">The open values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="limitMoveValue">The limit move value.</param>
        /// <returns>Returns the calculated accumulative swing index values.</returns>
        public static double[] CalculateAccumulativeSwingIndex(
            double[] openValues,
            double[] highValues,
            double[] lowValues,
            double[] closeValues,
            double limitMoveValue)
        {
            // limitMoveValue is a divisor inside the swing index, so zero is rejected here as well
            // as in CalculateSwingIndex.
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                highValues.Length != openValues.Length || limitMoveValue == 0)
                return null;

            // The swing index has one value fewer than the close series, because each value
            // compares a bar with the bar before it.
            double[] swingIndiceValues = CalculateSwingIndex(openValues, highValues, lowValues, closeValues, limitMoveValue);
            if (swingIndiceValues == null)
                return null;

            double[] result = new double[swingIndiceValues.Length];

            for (int i = 0; i < swingIndiceValues.Length; i++)
            {
                // Running sum of the swing index. The first entry seeds the sum and each later
                // entry adds to the previous total.
                if (i == 0)
                    result[i] = swingIndiceValues[i];
                else
                    result[i] = result[i - 1] + swingIndiceValues[i];
            }

            return result;

        }

        /// <summary>
        /// Method for calculating the Aroon indicator
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be between 1 and the amount of elements in highValues.</param>
        /// <param name="aroonUpValues">Returns the Aroon up indicator values that were calculated.</param>
        /// <param name="aroonDownValues">Returns the Aroon down indicator values that were calculated.</param>
        public static void CalculateAroon(
            double[] highValues,
            double[] lowValues,
            int n,
            out double[] aroonUpValues,
            out double[] aroonDownValues)
        {
            // Both outputs start as null, so callers can treat null as "not calculated" on every
            // early return.
            aroonUpValues = null;
            aroonDownValues = null;

            // n must lie in [1, high length]. With n equal to the length, the result arrays have
            // zero length.
            if (highValues == null || highValues.Length > lowValues.Length ||
                n > highValues.Length || n < 1)
                return;

            // The first n bars only fill the look-back window, so there are high length - n
            // outputs. For example, 20 bars with n = 14 give 6 values.
            aroonUpValues = new double[highValues.Length - n];
            aroonDownValues = new double[highValues.Length - n];

            // Here low may be the longer series. The offset lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;

            for (int i = n; i < highValues.Length; i++)
            {
                double maxValue = double.MinValue;
                double minValue = double.MaxValue;
                int maxJ = -1;
                int minJ = -1;

                // The window spans n + 1 bars, from i - n through i. That is why j runs to n
                // inclusive.
                for (int j = 0; j < n + 1; j++)
                {
                    // The >= keeps the latest bar among equal highs, so a tie moves maxJ toward
                    // the most recent bar. The <= on lows below works the same way for minJ.
                    if (highValues[i - n + j] >= maxValue)
                    {
                        maxValue = highValues[i - n + j];
                        maxJ = j;
                    }

                    if (lowValues[i - n + j + ind] <= minValue)
                    {
                        minValue = lowValues[i - n + j + ind];
                        minJ = j;
                    }
                }
                // Aroon up
                aroonUpValues[i - n] = (double)(n - (n - maxJ)) / (double)n * 100d;
                // Aroon down
                aroonDownValues[i - n] = (double)(n - (n - minJ)) / (double)n * 100d;
            }
        }

        /// <summary>
        /// This method calculates Aroon oscillator values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be between 1 and the amount of elements in highValues.</param>
        /// <returns>Returns Aroon oscillator values.</returns>
        public static double[] CalculateAroonOscillator(
            double[] highValues,
            double[] lowValues,
            int n)
        {
            double[] upValues = null;
            double[] downValues = null;

            // This reuses CalculateAroon, so the input rules and the output length (high length -
            // n) are the same as there.
            CalculateAroon(highValues,
                            lowValues,
                            n,
                            out upValues,
                            out downValues);

            // CalculateAroon sets both outputs to null on bad input, so either check is enough to
            // detect a failure.
            if (upValues == null || downValues == null)
                return null;

            double[] ao = new double[upValues.Length];

            // The oscillator is up minus down, so it lies in [-100, 100].
            for (int i = 0; i < upValues.Length; i++)
                ao[i] = upValues[i] - downValues[i];

            return ao;
        }

        /// <summary>
        /// Method for calculating average directional index values.
        /// </summary>
        /// <param name="closeValues">Close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <param name="adxValues">Returns the calculated ADX values.</param>
        /// <param name="diMinusValues">Returns the calculated diMinus values</param>
        /// <param name="diPlusValues">Returns the calculated diPlus values</param>
        public static void CalculateAverageDirectionalIndex(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int n,
            out double[] adxValues,
            out double[] diMinusValues,
            out double[] diPlusValues)
        {
            adxValues = null;
            diMinusValues = null;
            diPlusValues = null;

            // Needs at least 2 * n closes: n bars to seed the smoothed sums and n more to seed the
            // ADX average.
            if (closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || 2 * n > closeValues.Length)
                return;

            // Offset that lines close[i] up with the tail of high and low when close is shorter.
            int ind = highValues.Length - closeValues.Length;

            // ADX needs n DX values before its first output, which gives length - 2n + 1 values.
            // For example, 30 closes with n = 14 give 3 ADX values, and DI+/DI- have 16 values
            // each.
            adxValues = new double[closeValues.Length - (2 * n) + 1];
            diMinusValues = new double[closeValues.Length - n];
            diPlusValues = new double[closeValues.Length - n];

            // True range and directional movement start at the second bar, so these arrays hold
            // length - 1 entries. Entry k describes the move from bar k to bar k + 1.
            double[] trValues = new double[closeValues.Length - 1];
            double[] dmPlusValues = new double[closeValues.Length - 1];
            double[] dmMinusValue = new double[closeValues.Length - 1];
            double[] trSmoothed = new double[closeValues.Length - n];
            double[] dmPlusSmoothed = new double[closeValues.Length - n];
            double[] dmMinusSmoothed = new double[closeValues.Length - n];
            double[] dxValues = new double[closeValues.Length - n];

            for (int i = 1; i < closeValues.Length; i++)
            {
                // True range is the largest of high - low, |high - previous close| and |low -
                // previous close|. For example, H 12, L 10, previous close 8 gives max(2, 4, 2) =
                // 4.
                trValues[i - 1] = highValues[i + ind] - lowValues[i + ind];
                if (Math.Abs(highValues[i + ind] - closeValues[i - 1]) > trValues[i - 1])
                    trValues[i - 1] = Math.Abs(highValues[i + ind] - closeValues[i - 1]);
                if (Math.Abs(lowValues[i + ind] - closeValues[i - 1]) > trValues[i - 1])
                    trValues[i - 1] = Math.Abs(lowValues[i + ind] - closeValues[i - 1]);

                // +DM is the rise in the high and -DM is the drop in the low, each clamped at
                // zero. Both can be positive on the same bar because they are not compared with
                // each other.
                dmPlusValues[i - 1] = highValues[i + ind] - highValues[i - 1 + ind];
                if (dmPlusValues[i - 1] < 0)
                    dmPlusValues[i - 1] = 0;
                dmMinusValue[i - 1] = lowValues[i - 1 + ind] - lowValues[i + ind];
                if (dmMinusValue[i - 1] < 0)
                    dmMinusValue[i - 1] = 0;

                if (i >= n)
                {
                    // Once n moves exist, the first smoothed value is their plain sum. This seeds
                    // the running sums used for every later bar.
                    if (i == n)
                    {
                        for (int j = 0; j < n; j++)
                        {
                            trSmoothed[i - n] += trValues[j];
                            dmPlusSmoothed[i - n] += dmPlusValues[j];
                            dmMinusSmoothed[i - n] += dmMinusValue[j];
                        }
                    }
                    else
                    {
                        // Wilder smoothing on sums: drop 1/n of the previous total and add the
                        // newest raw value. For example, a previous sum of 28 with n = 14 and a
                        // new TR of 3 gives 28 - 2 + 3 = 29.
                        trSmoothed[i - n] = trSmoothed[i - 1 - n] - (trSmoothed[i - 1 - n] / n) + trValues[i - 1];
                        dmPlusSmoothed[i - n] = dmPlusSmoothed[i - 1 - n] - (dmPlusSmoothed[i - 1 - n] / n) + dmPlusValues[i - 1];
                        dmMinusSmoothed[i - n] = dmMinusSmoothed[i - 1 - n] - (dmMinusSmoothed[i - 1 - n] / n) + dmMinusValue[i - 1];
                    }

                    // DI is the smoothed +DM (or -DM) as a percentage of the smoothed true range.
                    // Both DI values use the same TR sum, so their ratio does not depend on how
                    // that sum is scaled.
                    diPlusValues[i - n] = (dmPlusSmoothed[i - n] / trSmoothed[i - n]) * 100;
                    diMinusValues[i - n] = dmMinusSmoothed[i - n] / trSmoothed[i - n] * 100;

                    // DX is |DI+ - DI-| / (DI+ + DI-) * 100. It lies in [0, 100] when both DI
                    // values are non-negative.
                    dxValues[i - n] = Math.Abs((diPlusValues[i - n] - diMinusValues[i - n]) / (diPlusValues[i - n] + diMinusValues[i - n])) * 100;
                }
            }

            // ADX starts at index n - 1 of the DX series. It is seeded with the average of the
            // first n DX values and then smoothed Wilder-style.
            for (int i = (n - 1); i < dxValues.Length; i++)
            {
                if (i == n - 1)
                {
                    double temp = 0;
                    for (int j = 0; j < n; j++)
                        temp += dxValues[j];

                    adxValues[0] = temp / n;
                }
                else
                    adxValues[i - (n - 1)] = ((adxValues[i - n] * (n - 1)) + dxValues[i]) / n;
            }
        }

        /// <summary>
        /// Method for calculating average true range values
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <returns>Returns the calculated average true range values.</returns>
        public static double[] CalculateAverageTrueRange(
               double[] closeValues,
               double[] highValues,
               double[] lowValues,
               int n)
        {
            // n may equal the close count, which gives exactly one ATR value.
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || n > closeValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high and low when close is shorter.
            int ind = highValues.Length - closeValues.Length;

            // One ATR per complete window of n true ranges: length - n + 1 values.
            double[] result = new double[closeValues.Length - n + 1];
            double[] tru = new double[closeValues.Length];

            for (int i = 0; i < tru.Length; i++)
            {
                // The first bar has no previous close, so its true range is just high - low.
                tru[i] = highValues[i + ind] - lowValues[i + ind];
                if (i > 0)
                {
                    if (Math.Abs(highValues[i + ind] - closeValues[i - 1]) > tru[i])
                        tru[i] = Math.Abs(highValues[i + ind] - closeValues[i - 1]);
                    if (Math.Abs(lowValues[i + ind] - closeValues[i - 1]) > tru[i])
                        tru[i] = Math.Abs(lowValues[i + ind] - closeValues[i - 1]);
                }
            }


            // The first ATR is the plain mean of the first n true ranges. Later values use Wilder
            // smoothing.
            for (int i = 0; i < result.Length; i++)
            {
                if (i == 0)
                {
                    double[] source = new double[n];
                    Array.Copy(tru, source, n);
                    result[i] = source.Average();
                }
                else
                    result[i] = (result[i - 1] * (n - 1) + tru[i + n - 1]) / n;
            }

            return result;
        }

        /// <summary>
        /// This method calculates awesome oscillator values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCountShort">Short period.</param>
        /// <param name="periodCountLong">Long period.</param>
        /// <returns>Returns calculated Awesome oscillator values.</returns>
        public static double[] CalculateAwesomeOscillator(
            double[] highValues,
            double[] lowValues,
            int periodCountShort,
            int periodCountLong)
        {
            // The short period must not exceed the long one, because the alignment below assumes
            // the short SMA series is the longer one.
            if (highValues.Length > lowValues.Length || highValues.Length < periodCountShort
                || periodCountShort > periodCountLong)
                return null;

            // Here low may be longer than high. The offset lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;
            double[] median = new double[highValues.Length];

            for (int i = 0; i < highValues.Length; i++)
                median[i] = (highValues[i] + lowValues[i + ind]) / 2;

            double[] smaShort = CalculateSimpleMovingAverage(median, periodCountShort);
            double[] smaLong = CalculateSimpleMovingAverage(median, periodCountLong);

            if (smaShort == null || smaLong == null)
                return null;

            // The long SMA is the shorter series. Each output lines up with its last bar.
            double[] ao = new double[smaLong.Length];
            for (int i = 0; i < smaLong.Length; i++)
                ao[i] = smaShort[i + periodCountLong - periodCountShort] - smaLong[i];

            return ao;

        }

        /// <summary>
        /// This method calculates Balance of power values.
        /// </summary>
        /// <param name="openValues">The open values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.This parameter has to be between 1 and the amount of elements closeValues.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>Returns the calculated Balance of power index values in an array. </returns>
        public static double[] CalculateBalanceOfPower(
            double[] openValues,
            double[] highValues,
            double[] lowValues,
            double[] closeValues,
            int n,
            MovingAverageType movingAverageType)
        {
            // With || evaluating left to right, closeValues.Length is read before the null test on
            // closeValues.
            if (n < 1 || n > closeValues.Length || closeValues == null || closeValues.Length > openValues.Length
                || openValues.Length != highValues.Length || openValues.Length != lowValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of open, high and low.
            int ind = openValues.Length - closeValues.Length;
            double[] result = new double[closeValues.Length];

            for (int i = 0; i < closeValues.Length; i++)
            {
                // A bar with no range counts as zero balance and avoids dividing by zero.
                if (highValues[i + ind] - lowValues[i + ind] == 0)
                    result[i] = 0.0;
                else
                    result[i] = (closeValues[i] - openValues[i + ind]) / (highValues[i + ind] - lowValues[i + ind]);
            }

            // The raw per-bar values are smoothed by the chosen moving average. With
            // MovingAverageType.None they are returned as they are.
            return CalculateTechnicalIndicator(result, n, movingAverageType);
        }

        /// <summary>
        /// Method for calculating Bollinger bands
        /// </summary>
        /// <param name="closeValues">Close (y) values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="standardDeviationsCount">The value of standard deviations.</param>
        /// <param name="averagingFrameLength">The amount of periods to use in the calculation.</param>
        /// <param name="avgValues">After calling this method this parameter contains the calculated simple moving average values.</param>
        /// <param name="upperBand">After calling this method this parameter contains the calculated upper band values.</param>
        /// <param name="lowerBand">After calling this method this parameter contains the calculated lowert band values.</param>
        public static void CalculateBollingerBand(
            double[] closeValues,
            double[] lowValues,
            double[] highValues,
            double standardDeviationsCount,
            int averagingFrameLength,
            out double[] avgValues,
            out double[] upperBand,
            out double[] lowerBand)
        {
            avgValues = null;
            upperBand = null;
            lowerBand = null;

            if (closeValues == null || closeValues.Length > highValues.Length
                || highValues.Length != lowValues.Length
                || averagingFrameLength > closeValues.Length || averagingFrameLength < 1)
                return;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            int count = closeValues.Length;

            // These were already set to null above. Both stay null unless every step below
            // succeeds.
            upperBand = null;
            lowerBand = null;

            // The middle band is the SMA of closes. It has length - frame + 1 values.
            avgValues = CalculateSimpleMovingAverage(closeValues, averagingFrameLength);
            if (avgValues == null)
                return;
            // The band length follows the SMA length. The deviation array must be at least this
            // long for the loop below.
            int newCount = avgValues.Length;

            double[] avgTypicalPrice = new double[count];

            for (int i = 0; i < count; i++)
                avgTypicalPrice[i] = (closeValues[i] + lowValues[i + ind] + highValues[i + ind]) / 3;

            // With MovingAverageType.None the deviation is over raw values, giving length - frame
            // + 1 values. That matches the SMA length, so index i refers to the same window in
            // both.
            double[] standardDeviationValues = CalculateStandardDeviation(avgTypicalPrice, averagingFrameLength, MovingAverageType.None);

            if (standardDeviationValues == null)
                return;

            upperBand = new double[newCount];
            lowerBand = new double[newCount];

            for (int i = 0; i < newCount; i++)
            {
                // The band half-width is k standard deviations. For example, k = 2 and a deviation
                // of 1.5 put the bands 3 above and below the average.
                double temp = standardDeviationsCount * standardDeviationValues[i];
                upperBand[i] = avgValues[i] + temp;
                lowerBand[i] = avgValues[i] - temp;
            }
        }

        /// <summary>
        /// Method for calculating center of gravity indicator values.
        /// </summary>
        /// <param name="dataValues">The data values.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <param name="signalPeriods">The amount of the signal periods.</param>
        /// <param name="cogValues">Returns the calculated center of gravity values.</param>
        /// <param name="signalValues">Returns the calculated signal values.</param>
        public static void CalculateCenterOfGravity(
            double[] dataValues,
            int n,
            int signalPeriods,
            out double[] cogValues,
            out double[] signalValues)
        {
            cogValues = null;
            signalValues = null;

            // n is not checked against zero or negatives here. Callers should pass n >= 1.
            if (dataValues == null || n > dataValues.Length) return;

            // One value per complete window of n points.
            cogValues = new double[dataValues.Length - n + 1];

            for (int i = n - 1; i < dataValues.Length; i++)
            {
                double weightedSum = 0;
                double valueSum = 0;

                for (int j = 0; j < n; j++)
                {
                    // Weights run 1 for the newest point (j = 0) up to n for the oldest.
                    weightedSum += dataValues[i - j] * (j + 1);
                    valueSum += dataValues[i - j];
                }
                // Weighted position of the window's mass, negated. A zero sum yields 0 instead of
                // dividing by zero.
                cogValues[i - n + 1] = valueSum == 0 ? 0 : (-1) * weightedSum / valueSum;
            }

            // Signal is an SMA of the COG values. It is null when signalPeriods is out of range
            // for that series.
            signalValues = CalculateSimpleMovingAverage(cogValues, signalPeriods);
        }

        /// <summary>
        /// This method calculates Chaikin money flow values.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="periodCount">A count of periods.</param>
        /// <returns>Returns calculated Chaikin money flow indicator values in an array.</returns>
        public static double[] CalculateChaikinMoneyFlow(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            int periodCount)
        {
            // With no null checks, a null array throws instead of returning null.
            if (closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                highValues.Length != volumes.Length ||
                periodCount > closeValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high, low and volume.
            int ind = highValues.Length - closeValues.Length;
            double[] sumOfMoneyValues = new double[closeValues.Length];
            double[] result = new double[closeValues.Length - periodCount + 1];


            for (int i = 0; i < closeValues.Length; i++)
            {
                // A bar with no range contributes no money flow, which avoids dividing by zero.
                if ((highValues[i + ind] - lowValues[i + ind]) == 0)
                    sumOfMoneyValues[i] = 0;
                else
                    sumOfMoneyValues[i] = (closeValues[i] - lowValues[i + ind]
                        - (highValues[i + ind] - closeValues[i]))
                        / (highValues[i + ind] - lowValues[i + ind]) * volumes[i + ind];
            }

            for (int i = 0; i < result.Length; i++)
            {
                double moneyFlowSum = 0;
                double volumeSum = 0;

                for (int j = 0; j < periodCount; j++)
                {
                    // The money-flow sum is indexed by close, while volumes need the ind offset to
                    // reach the same bar.
                    moneyFlowSum += sumOfMoneyValues[i + j];
                    volumeSum += volumes[i + j + ind];
                }
                // The ratio of summed money flow to summed volume lies in [-1, 1]. Zero total
                // volume gives 0.
                result[i] = volumeSum == 0 ? 0 : moneyFlowSum / volumeSum;
            }
            return result;
        }

        /// <summary>
        /// Method for calculating chaikin oscillator values.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="fastPeriodCount">A count of periods for EMA.</param>
        /// <param name="slowPeriodCount">A count of periods for EMA.</param>
        /// <returns>Returns calculated chaikin oscillator values in an array.</returns>
        public static double[] CalculateChaikinOscillator(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            int fastPeriodCount,
            int slowPeriodCount)
        {
            // Both periods are checked against the close count. The EMA also needs strictly more
            // points than its period, or it returns null.
            if (closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                highValues.Length != volumes.Length ||
                fastPeriodCount > closeValues.Length ||
                slowPeriodCount > closeValues.Length)
                return null;

            double[] accDiValues = CalculateAccumulationDistribution(closeValues, highValues, lowValues, volumes);
            if (accDiValues == null)
                return null;

            // The EMA of n points over m values gives m - n + 1 values, so the slower EMA is the
            // shorter series.
            double[] emaFastValues = CalculateExponentialMovingAverage(accDiValues, fastPeriodCount);
            double[] emaSlowValues = CalculateExponentialMovingAverage(accDiValues, slowPeriodCount);
            if (emaFastValues == null || emaSlowValues == null)
                return null;

            double[] chaikin = new double[emaSlowValues.Length];
            // Length difference between the two EMAs, used to line the fast EMA up with the slow
            // one's last bar. This assumes fastPeriodCount <= slowPeriodCount.
            int ind = Math.Abs(emaSlowValues.Length - emaFastValues.Length);

            for (int i = 0; i < emaSlowValues.Length; i++)
                chaikin[i] = emaFastValues[i + ind] - emaSlowValues[i];

            return chaikin;
        }

        /// <summary>
        /// Method for calculating chaikin volatility
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCount">A count of periods.</param>
        /// <param name="periodCountMA">A count of moving average periods.</param>
        /// <param name="maType">The type of moving average to use in the calculation.</param>
        /// <returns>Calculated values for Chaikin volatility</returns>
        public static double[] CalculateChaikinVolatility(
            double[] highValues,
            double[] lowValues,
            int periodCount,
            int periodCountMA,
            MovingAverageType maType)
        {
            // Both periods must fit within the data.
            if (highValues == null || highValues.Length > lowValues.Length ||
                periodCount > highValues.Length || periodCountMA > highValues.Length)
                return null;

            // The high minus low range is smoothed first. The volatility is then the percent
            // change of that smoothed range over periodCount steps.
            double[] maValues = CalculateTechnicalIndicator(CalculateHighMinusLow(highValues, lowValues), periodCountMA, maType);
            if (maValues == null || maValues.Length < periodCount)
                return null;
            // Each output compares the value periodCount steps later, so the last periodCount
            // smoothed values have no partner.
            double[] result = new double[maValues.Length - periodCount];

            for (int i = 0; i < result.Length; i++)
                result[i] = maValues[i] == 0 ? 0 : (maValues[i + periodCount] - maValues[i]) / maValues[i] * 100;

            return result;
        }

        /// <summary>
        /// Method for calculating Chande forecast oscillator technical indicator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the linear regression prediction. The parameter has to be less than the amount of elements in the dataValues parameter.</param>
        /// <returns>The Chande forecast oscillator indicator values in an array return value.</returns>
        public static double[] CalculateChandeForecastOscillator(double[] dataValues, int n)
        {
            if (dataValues == null || n > dataValues.Length)
                return null;

            // One forecast per window of n points.
            double[] forecastValues = new double[dataValues.Length - n + 1];

            for (int i = 0; i < forecastValues.Length; i++)
            {
                double[] values0 = new double[n];
                double[] values1 = new double[n];

                for (int j = 0; j < n; j++)
                {
                    // X coordinates are absolute bar indices, so the regression line is evaluated
                    // at the window's last bar, i + n - 1.
                    values0[j] = i + j;
                    values1[j] = dataValues[i + j];
                }

                double[] linRegrResult = MathRoutines.LinearRegression(values0, values1, new double[] { i + n - 1 });
                forecastValues[i] = linRegrResult[0];
            }

            double[] cfoValues = new double[forecastValues.Length];
            for (int i = 0; i < cfoValues.Length; i++)
                cfoValues[i] = dataValues[i + n - 1] == 0 ? 0 : (dataValues[i + n - 1] - forecastValues[i]) / dataValues[i + n - 1] * 100;

            return cfoValues;
        }

        /// <summary>
        /// Method for Chande momentum oscillator technical indicator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. The parameter has to be less than the amount of elements in the dataValues parameter.</param>
        /// <returns>The Chande momentum oscillator indicator values in an array return value.</returns>
        public static double[] CalculateChandeMomentumOscillator(double[] dataValues, int n)
        {
            if (dataValues == null || n > dataValues.Length)
                return null;

            // Output count is length - n + 1. The first window has only n - 1 differences
            // available.
            double[] result = new double[dataValues.Length - n + 1];

            for (int i = n - 1; i < dataValues.Length; i++)
            {
                double sunUp = 0;
                double sunDown = 0;

                for (int j = 0; j < n; j++)
                {
                    // Skips the one difference that would read dataValues[-1]. The first window
                    // therefore sums n - 1 changes while later ones sum n.
                    if (i != n - 1 || j != n - 1)
                    {
                        double delta = dataValues[i - j] - dataValues[i - j - 1];
                        if (delta > 0)
                            sunUp += delta;
                        else
                            sunDown += Math.Abs(delta);
                    }
                }

                // A flat window has no up or down movement. It gives 0 instead of dividing by
                // zero.
                if (sunUp + sunDown == 0)
                    result[i - (n - 1)] = 0;
                else
                    result[i - (n - 1)] = (sunUp - sunDown) / (sunUp + sunDown) * 100;
            }
            return result;
        }

        /// <summary>
        /// This method calculates commodity channel index values.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The period count.</param>
        /// <returns>Returns calculated commodity channel index values in an array.</returns>
        public static double[] CalculateCommodityChannelIndex(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int n)
        {
            if (closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                closeValues.Length < n ||
                n < 1)
                return null;

            double[] result = new double[closeValues.Length - n + 1];
            double[] typicalPriceSet = new double[closeValues.Length];
            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;

            for (int i = 0; i < typicalPriceSet.Length; i++)
                typicalPriceSet[i] = (closeValues[i] + highValues[i + ind] + lowValues[i + ind]) / 3;

            for (int i = 0; i < result.Length; i++)
            {
                double tempNumerator = 0;
                for (int j = 0; j < n; j++)
                    tempNumerator += typicalPriceSet[i + n - 1 - j];
                double tempMA = tempNumerator / n;

                double tempDenominator = 0;
                for (int j = 0; j < n; j++)
                    tempDenominator += Math.Abs(typicalPriceSet[i + n - 1 - j] - tempMA);

                // Mean absolute deviation from the window average, not the standard deviation.
                double tempMeanDeviation = tempDenominator / n;

                // 0.015 is the scaling constant in the CCI formula. Zero mean deviation (a flat
                // window) yields 0.
                result[i] = tempMeanDeviation == 0 ? 0 : (typicalPriceSet[i + n - 1] - tempMA) / (0.015 * tempMeanDeviation);
            }
            return result;
        }

        /// <summary>
        /// Method for calculating coppock curve.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="periodCountROCLong">The amount of periods to use in the Rate of Change calculation for the long period. This value has to be larger than zero.</param>
        /// <param name="periodCountROCShort">The amount of periods to use in the Rate of Change calculation for the short period. This value has to be larger than zero.</param>
        /// <param name="periodCountWMA">The amount of periods to use in the weighted moving average calculation. This value has to be larger than zero.</param>
        /// <returns>The calculated Coppock curve values.</returns>
        public static double[] CalculateCoppockCurve(double[] dataValues, int periodCountROCLong, int periodCountROCShort, int periodCountWMA)
        {
            if (dataValues == null || periodCountROCLong < 1 || periodCountROCShort < 1 || periodCountWMA < 1)
                return null;

            // Each rate of change drops its first n values, so the two ROC series differ in length
            // by the period difference.
            double[] rateOfChangeValuesLong = CalculateRateOfChange(dataValues, periodCountROCLong);
            double[] rateOfChangeValuesShort = CalculateRateOfChange(dataValues, periodCountROCShort);
            if (rateOfChangeValuesLong == null || rateOfChangeValuesShort == null)
                return null;

            // Aligns the two ROC series at their last element by skipping the extra head of the
            // longer one.
            int ind = Math.Abs(rateOfChangeValuesLong.Length - rateOfChangeValuesShort.Length);
            double[] tempValues = new double[Math.Min(rateOfChangeValuesLong.Length, rateOfChangeValuesShort.Length)];

            for (int i = 0; i < tempValues.Length; i++)
            {
                if (rateOfChangeValuesLong.Length < rateOfChangeValuesShort.Length)
                    tempValues[i] = rateOfChangeValuesLong[i] + rateOfChangeValuesShort[i + ind];
                else
                    tempValues[i] = rateOfChangeValuesLong[i + ind] + rateOfChangeValuesShort[i];
            }

            // The summed ROC is smoothed by a weighted moving average, which removes a further
            // periodCountWMA - 1 values.
            return CalculateWeightedMovingAverage(tempValues, periodCountWMA);
        }

        /// <summary>
        /// Method for calculating a correlation coefficient.
        /// </summary>
        /// <param name="dataValues1">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="dataValues2">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be less than one of the passed arrays.</param>
        /// <returns>The calculated correlation coefficient values in range [-1,1], inclusive, in an array. </returns>
        public static double[] CalculateCorrelationCoefficient(double[] dataValues1, double[] dataValues2, int n)
        {
            if (dataValues1 == null || dataValues2 == null || n > dataValues1.Length ||
                n > dataValues2.Length || n < 1)
                return null;

            double[] values1 = dataValues1;
            double[] values2 = dataValues2;

            // Unequal inputs are trimmed to the shorter length by dropping the head of the longer
            // one, so the last elements line up.
            if (dataValues1.Length != dataValues2.Length)
            {
                int ind = Math.Abs(dataValues1.Length - dataValues2.Length);
                if (dataValues1.Length < dataValues2.Length)
                {
                    values2 = new double[values1.Length];
                    Array.Copy(dataValues2, ind, values2, 0, values1.Length);
                }
                else
                {
                    values1 = new double[values2.Length];
                    Array.Copy(dataValues1, ind, values1, 0, values2.Length);
                }
            }

            // One coefficient per window of n aligned points.
            double[] result = new double[values1.Length - n + 1];

            for (int i = 0; i < result.Length; i++)
            {
                double tempA = 0;
                double tempB = 0;
                double tempC = 0;
                double tempD = 0;
                double tempE = 0;

                for (int j = 0; j < n; j++)
                {
                    tempA += values1[i + n - 1 - j];
                    tempB += values2[i + n - 1 - j];
                    tempC += values1[i + n - 1 - j] * values1[i + n - 1 - j];
                    tempD += values2[i + n - 1 - j] * values2[i + n - 1 - j];
                    tempE += values1[i + n - 1 - j] * values2[i + n - 1 - j];
                }

                double avgA = tempA / n;
                double avgB = tempB / n;
                double avgC = tempC / n;
                double avgD = tempD / n;

                // Population variance as E[x^2] - E[x]^2, and covariance as E[xy] - E[x]E[y]. For
                // example, x = 1, 2, 3 gives 14/3 - 4 = 2/3.
                double varA = avgC - avgA * avgA;
                double varB = avgD - avgB * avgB;
                double varAB = tempE / n - avgA * avgB;

                // A constant window has no correlation. It yields 0 instead of dividing by zero.
                if (varA == 0 || varB == 0)
                    result[i] = 0;
                else
                    result[i] = varAB / Math.Sqrt(varA * varB);
            }

            return result;
        }

        /// <summary>
        /// Method for detrended price oscillator technical indicator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be between 1 and the amount of elements in the dataValues parameter.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>Returns the detrended price oscillator values.</returns>
        public static double[] CalculateDetrendedPriceOscillator(double[] dataValues, int n, MovingAverageType movingAverageType)
        {
            if (dataValues == null || n > dataValues.Length || n < 1)
                return null;

            double[] maValues = CalculateTechnicalIndicator(dataValues, n, movingAverageType);
            if (maValues == null)
                return null;

            // The moving average is compared n / 2 + 1 bars back. For example, n = 20 gives a
            // shift of 11.
            int shift = (int)Math.Floor(n / 2.0 + 1);

            // How far the data must be skipped so each value lines up with the shifted average. A
            // negative value means the average series is skipped instead.
            int ind = dataValues.Length - maValues.Length - shift;
            int sInd0 = ind < 0 ? 0 : ind;
            int sInd1 = ind < 0 ? ind * -1 : 0;

            List<double> valuesList = new List<double>();

            // The loop bound and the break together keep both indices inside their arrays.
            for (int i = 0; i < maValues.Length - sInd1; i++)
            {
                if (sInd0 + i > dataValues.Length - 1 || sInd1 + i > maValues.Length - 1)
                    break;
                valuesList.Add(dataValues[sInd0 + i] - maValues[sInd1 + i]);
            }

            return valuesList.ToArray();
        }

        /// <summary>
        /// Method for donchian channels.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <param name="upperValues">After calling this method contains values for the upper band.</param>
        /// <param name="lowerValues">After calling this method contains values for the lower band.</param>
        /// <param name="midValues">After calling this method contains values for the mid value.</param>
        public static void CalculateDonchianChannels(
            double[] highValues,
            double[] lowValues,
            int n,
            out double[] upperValues,
            out double[] lowerValues,
            out double[] midValues)
        {
            // The outputs are allocated before validation. On bad input, arrays of that size are
            // returned, all zero.
            upperValues = new double[highValues.Length - n + 1];
            lowerValues = new double[highValues.Length - n + 1];
            midValues = new double[highValues.Length - n + 1];

            if (n < 1 || highValues.Length < n || highValues.Length > lowValues.Length)
                return;

            // Offset that lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;

            for (int i = n - 1; i < highValues.Length; i++)
            {
                // The starting maximum of -1 assumes highs are not all below -1.
                double maxValue = -1;
                double minValue = double.MaxValue;

                for (int j = 0; j < n; j++)
                {
                    if (highValues[i - j] > maxValue)
                        maxValue = highValues[i - j];
                    if (lowValues[i - j + ind] < minValue)
                        minValue = lowValues[i - j + ind];
                }

                upperValues[i - (n - 1)] = maxValue;
                lowerValues[i - (n - 1)] = minValue;
                // The middle line is the midpoint of the channel's upper and lower edges.
                midValues[i - (n - 1)] = (maxValue + minValue) / 2;
            }
        }

        /// <summary>
        /// This method calculates ease of movement values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <param name="scale">The scale to use in the calculation.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>Returns calculated ease of movement values in an array.</returns>
        public static double[] CalculateEaseOfMovement(
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            int n,
            double scale,
            MovingAverageType movingAverageType = MovingAverageType.SimpleMovingAverage)
        {
            // scale divides volume, so zero is rejected.
            if (highValues == null || highValues.Length > lowValues.Length || lowValues.Length != volumes.Length || n > highValues.Length || n < 1 || scale == 0)
                return null;

            int ind = lowValues.Length - highValues.Length;
            // The median price uses the same alignment rule, so medianPrice[i] belongs to high[i].
            double[] medianPrice = CalculateMedianPrice(highValues, lowValues);
            double[] eomValues = new double[highValues.Length - 1];

            for (int i = 1; i < highValues.Length; i++)
            {
                // A bar with no range gives 0, which avoids a zero divisor in box ratio.
                if (highValues[i] - lowValues[i + ind] == 0)
                    eomValues[i - 1] = 0;
                else
                {
                    double temp = medianPrice[i] - medianPrice[i - 1];
                    // Box ratio is (volume / scale) / (high - low). The move of the midpoint is
                    // divided by it.
                    double tempDenominator = (volumes[i + ind] / scale) / (highValues[i] - lowValues[i + ind]);
                    eomValues[i - 1] = tempDenominator == 0 ? 0 : temp / tempDenominator;
                }
            }

            // The volumes are trimmed to match eomValues, which starts at the second high bar.
            // They are only used when the average type is volume weighted.
            double[] volumesModified = new double[highValues.Length - 1];
            Array.Copy(volumes, 1 + ind, volumesModified, 0, volumesModified.Length);
            return CalculateTechnicalIndicator(eomValues, n, movingAverageType, volumesModified);
        }

        /// <summary>
        /// Method for Ehler's Fisher transform cyber cycle
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCount">A count of periods.</param>
        /// <param name="rawSmoothingPeriods">The raw smoothing periods.</param>
        /// <param name="fisherSmoothingPeriods">The fisher smoothing periods.</param>
        /// <param name="signalPeriods">The signal periods.</param>
        /// <param name="eftValues">EFT values.</param>
        /// <param name="signalValues">Signal value</param>
        public static void CalculateEhlerFisherTransform(
            double[] highValues,
            double[] lowValues,
            int periodCount,
            int rawSmoothingPeriods,
            int fisherSmoothingPeriods,
            int signalPeriods,
            out double[] eftValues,
            out double[] signalValues)
        {
            eftValues = null;
            signalValues = null;

            // periodCount < 1 is not rejected here.
            if (highValues == null || highValues.Length > lowValues.Length || periodCount > highValues.Length)
                return;

            double[] medianPriceSet = CalculateMedianPrice(highValues, lowValues);
            double[] scaledPrices = new double[highValues.Length - periodCount + 1];

            for (int i = 0; i < scaledPrices.Length; i++)
            {
                double maxValue = -1;
                double minValue = double.MaxValue;

                for (int j = 0; j < periodCount; j++)
                {
                    if (medianPriceSet[i + j] > maxValue)
                        maxValue = medianPriceSet[i + j];
                    if (medianPriceSet[i + j] < minValue)
                        minValue = medianPriceSet[i + j];
                }

                // A flat window is given the value 1. Values at or above 1 are later replaced with
                // 0.99999 before the log.
                if (maxValue == minValue)
                    scaledPrices[i] = 1;
                else
                    scaledPrices[i] = maxValue - minValue == 0 ? 0 : (medianPriceSet[i + periodCount - 1] - minValue) / (maxValue - minValue);
            }

            // The raw scaled values are smoothed before the transform. EMA needs strictly more
            // points than its period.
            double[] emaValues = CalculateExponentialMovingAverage(scaledPrices, rawSmoothingPeriods);
            if (emaValues == null)
                return;

            double[] fisherValues = new double[emaValues.Length];

            for (int i = 0; i < emaValues.Length; i++)
            {
                // The log of (1 + x) / (1 - x) is infinite at x = 1, so values at or above 1 are
                // replaced with 0.99999. This writes into emaValues in place.
                if (emaValues[i] >= 1)
                    emaValues[i] = 0.99999;
                // The Fisher transform is ln((1 + x) / (1 - x)). For example, x = 0.5 gives ln 3,
                // about 1.099.
                fisherValues[i] = Math.Log((1 + emaValues[i]) / (1 - emaValues[i]));
            }

            eftValues = CalculateExponentialMovingAverage(fisherValues, fisherSmoothingPeriods);
            // The signal is computed from eftValues even if that is null; the EMA call returns
            // null for a null input.
            signalValues = CalculateExponentialMovingAverage(eftValues, signalPeriods);
        }

        /// <summary>
        /// Method for calculating elder ray index values.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be between 1 and the amount of elements in closeValues.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <param name="bullPowerValues">The Bull Power (high - EMA) values that were calculated.</param>
        /// <param name="bearPowerValues">The Bear Power (low - EMA) values that were calculated.</param>
        public static void CalculateElderRayIndex(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int n,
            MovingAverageType movingAverageType,
            out double[] bullPowerValues,
            out double[] bearPowerValues)
        {
            bullPowerValues = null;
            bearPowerValues = null;

            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                n > closeValues.Length || n < 1)
                return;

            double[] mAValues = CalculateTechnicalIndicator(closeValues, n, movingAverageType);
            if (mAValues == null)
                return;

            bullPowerValues = new double[mAValues.Length];
            bearPowerValues = new double[mAValues.Length];

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;

            // Moving-average value i covers bars i through i + n - 1 when that average drops n - 1
            // points, so the window below covers the same bars. A type with a different output
            // length shifts this match.
            for (int i = 0; i < mAValues.Length; i++)
            {
                double maxValue = -1;
                double minValue = double.MaxValue;

                for (int j = 0; j < n; j++)
                {
                    if (highValues[i + j + ind] > maxValue)
                        maxValue = highValues[i + j + ind];
                    if (lowValues[i + j + ind] < minValue)
                        minValue = lowValues[i + j + ind];
                }
                // Bull power uses the highest high in the window and bear power the lowest low.
                // Each is measured against the same average.
                bullPowerValues[i] = maxValue - mAValues[i];
                bearPowerValues[i] = minValue - mAValues[i];

            }
        }

        /// <summary>
        /// Method for calculating elder forge index values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be less than or equal to the amount of elements in the dataValues parameter.</param>
        /// <returns>Force index technical indicator values</returns>
        public static double[] CalculateEldersForceIndex(
            double[] dataValues,
            double[] volumes,
            int n)
        {
            if (dataValues == null || dataValues.Length > volumes.Length || n > dataValues.Length)
                return null;

            // Offset that lines data[i] up with the tail of volume.
            int ind = volumes.Length - dataValues.Length;
            double[] forceValues = new double[dataValues.Length - 1];

            for (int i = 0; i < forceValues.Length; i++)
                forceValues[i] = (dataValues[i + 1] - dataValues[i]) * volumes[i + 1 + ind];

            // EMA needs strictly more force values than n, so n = data length returns null.
            return CalculateExponentialMovingAverage(forceValues, n);
        }

        /// <summary>
        /// Method for calculating elder thermometer values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be between 1 and the amount of elements in highValues.</param>
        /// <param name="bullValues">After calling this method it contains the Bull values (high[i + n] - high[i]).</param>
        /// <param name="bearValues">After calling this method it contains the Bear values (low[i + n] - low[i]).</param>
        public static void CalculateElderThermometerCustom(
            double[] highValues,
            double[] lowValues,
            int n,
            out double[] bullValues,
            out double[] bearValues)
        {
            bullValues = null;
            bearValues = null;

            if (highValues == null || highValues.Length > lowValues.Length ||
                n > highValues.Length || n < 1)
                return;

            // Each value compares a bar with the bar n earlier, giving length - n values.
            bullValues = new double[highValues.Length - n];
            bearValues = new double[highValues.Length - n];

            int ind = lowValues.Length - highValues.Length;

            for (int i = 0; i < bullValues.Length; i++)
            {
                double temp0 = highValues[i + n] - highValues[i];
                // The low series uses the ind offset to line up with high.
                double temp1 = lowValues[i + n + ind] - lowValues[i + ind];
                // Only the larger of the two moves is kept. The other side is set to 0, and ties
                // go to the bull side.
                if (temp0 >= temp1)
                {
                    bullValues[i] = temp0;
                    bearValues[i] = 0;
                }
                else
                {
                    bullValues[i] = 0;
                    bearValues[i] = temp1;
                }
            }

        }

        /// <summary>
        /// Method for exponential moving average.
        /// </summary>
        /// <param name="values">Regular array containing the values of the y-axis in the provided OHLC data series or a moving average index.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <returns>The calculated EMA values.</returns>
        public static double[] CalculateExponentialMovingAverage(double[] values, int n)
        {
            if (values == null || n < 1) return null;

            int count = values.Length;

            // At least n + 1 values are required. With exactly n values this returns null, unlike
            // the SMA.
            if (count <= n) return null;

            double[] result = new double[count - n + 1];
            int resIndex = 0;

            double sum = 0;

            // Seed the EMA with the plain average of the first n values.
            int ind = n - 1;
            for (int i = 0; i < n; i++)
                sum += values[ind - i];

            result[resIndex++] = sum / n;

            // Smoothing factor 2 / (n + 1). For example, n = 9 gives 0.2.
            double weight = 2d / (n + 1);

            for (int i = n; i < count; i++)
            {
                double previousEMA = result[resIndex - 1];
                // EMA_t = EMA_(t-1) + weight * (x_t - EMA_(t-1)). Output length is count - n + 1.
                double currentEMA = (values[i] - previousEMA) * weight + previousEMA;
                result[resIndex++] = currentEMA;
            }

            return result;
        }

        /// <summary>
        /// Method for calculating fractal chaos bands.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCount">A count of periods.</param>
        /// <param name="upperValues">After calling this method this parameter contains the calculated upper values.</param>
        /// <param name="lowerValues">After calling this method this parameter contains the calculated lower values.</param>
        public static void CalculateFractalChaosBands(
            double[] highValues,
            double[] lowValues,
            int periodCount,
            out double[] upperValues,
            out double[] lowerValues)
        {
            upperValues = null;
            lowerValues = null;
            if (highValues == null || highValues.Length > lowValues.Length ||
                periodCount > highValues.Length)
                return;


            int ind = lowValues.Length - highValues.Length;
            List<double> fractUp = new List<double>();
            List<double> fractDown = new List<double>();

            bool firstUp = true;
            bool firstDown = true;

            // A fractal at bar i - periodCount needs periodCount bars on each side, so the scan
            // starts at 2 * periodCount.
            for (int i = periodCount * 2; i < highValues.Length; i++)
            {
                bool up = true;
                bool down = true;

                for (int j = 1; j <= periodCount; j++)
                {
                    // A fractal high must be strictly higher than every neighbour within
                    // periodCount bars. Any tie disqualifies it.
                    if (highValues[i - periodCount] <= highValues[i - periodCount - j]
                        || highValues[i - periodCount] <= highValues[i - periodCount + j])
                        up = false;
                    if (lowValues[i - periodCount + ind] >= lowValues[i - periodCount - j + ind]
                        || lowValues[i - periodCount + ind] >= lowValues[i - periodCount + j + ind])
                        down = false;
                }

                if (up)
                {
                    fractUp.Add(highValues[i - periodCount]);
                    // Until the first fractal appears nothing is added, so the up and down lists
                    // can differ in length and both start late.
                    if (firstUp)
                        firstUp = false;
                }
                else if (!firstUp)
                    fractUp.Add(fractUp[fractUp.Count - 1]);

                if (down)
                {
                    fractDown.Add(lowValues[i - periodCount + ind]);
                    if (firstDown)
                        firstDown = false;
                }
                else if (!firstDown)
                    fractDown.Add(fractDown[fractDown.Count - 1]);
            }

            upperValues = fractUp.ToArray();
            lowerValues = fractDown.ToArray();
        }

        /// <summary>
        /// Method for calculating fractal chaos oscillator
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCount">A count of periods.</param>
        /// <returns>Calculated fractals</returns>
        public static double[] CalculateFractalChaosOscillator(
            double[] highValues,
            double[] lowValues,
            int periodCount)
        {
            if (highValues == null || highValues.Length > lowValues.Length ||
                periodCount > highValues.Length)
                return null;

            double[] upFract, downFract;

            CalculateFractalChaosBands(highValues, lowValues, periodCount, out upFract, out downFract);

            if (upFract == null || downFract == null)
                return null;

            // The band lists can differ in length. They are matched at their ends by skipping the
            // head of the longer one.
            int count = Math.Min(upFract.Length, downFract.Length);
            int ind = Math.Abs(upFract.Length - downFract.Length);
            double[] result = new double[count];

            // The first element has no predecessor, so it is 0.
            if (count > 0)
                result[0] = 0;

            if (upFract.Length < downFract.Length)
                for (int i = 1; i < count; i++)
                {
                    // +1 when the upper band changes (a new up fractal), -1 when only the lower
                    // band changes, 0 otherwise.
                    if (upFract[i] != upFract[i - 1])
                        result[i] = 1;
                    else if (downFract[i + ind] != downFract[i + ind - 1])
                        result[i] = -1;
                    else
                        result[i] = 0;
                }
            else
                for (int i = 1; i < count; i++)
                {
                    if (upFract[i + ind] != upFract[i + ind - 1])
                        result[i] = 1;
                    else if (downFract[i] != downFract[i - 1])
                        result[i] = -1;
                    else
                        result[i] = 0;
                }

            return result;
        }

        /// <summary>
        /// Method for Gopalakrishnan range index indicator values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <returns>The calculated Gopalakrishnan values.</returns>
        public static double[] CalculateGopalakrishnanRangeIndex(double[] highValues,
            double[] lowValues,
            int n)
        {
            if (highValues == null || highValues.Length > lowValues.Length || n > highValues.Length)
                return null;

            // Offset that lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;
            double[] result = new double[highValues.Length - n + 1];

            for (int i = 0; i < result.Length; i++)
            {
                double maxValue = -1;
                double minValue = double.MaxValue;

                for (int j = 0; j < n; j++)
                {
                    if (highValues[i + j] > maxValue)
                        maxValue = highValues[i + j];
                    if (lowValues[i + j + ind] < minValue)
                        minValue = lowValues[i + j + ind];
                }

                // log10(range) / log10(n). A range of 0 gives -infinity, and n = 1 divides by
                // log10(1) = 0.
                result[i] = Math.Log10((maxValue - minValue)) / Math.Log10(n);
            }
            return result;
        }

        /// <summary>
        /// This method calculates high low band values for a given OHLC data series.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than zero but less than the amount of Y values in the OHLC data series.</param>
        /// <param name="percentage">The percentage of difference from the trend to calculate the band values.</param>
        /// <param name="tmaValues">After calling this method contains the TMA values that were used in the calculation.</param>
        /// <param name="upperValues">After calling this method contains the upper high low band values that were calculated.</param>
        /// <param name="lowerValues">After calling this method contains the lower high low band values that were calculated.</param>
        public static void CalculateHighLowBands(
            double[] dataValues,
            int n,
            double percentage,
            out double[] tmaValues,
            out double[] upperValues,
            out double[] lowerValues)
        {
            tmaValues = null;
            upperValues = null;
            lowerValues = null;

            if (dataValues == null || n > dataValues.Length)
                return;

            // The triangular average is an SMA of an SMA, so it drops 2 * (n - 1) points.
            tmaValues = CalculateTechnicalIndicator(dataValues, n, MovingAverageType.TriangularMovingAverage);
            if (tmaValues != null)
            {
                upperValues = new double[tmaValues.Length];
                lowerValues = new double[tmaValues.Length];

                for (int i = 0; i < tmaValues.Length; i++)
                {
                    // Bands are a fixed percentage around the trend. For example, 5 percent around
                    // 100 gives 105 and 95.
                    upperValues[i] = tmaValues[i] * (1 + percentage / 100);
                    lowerValues[i] = tmaValues[i] * (1 - percentage / 100);
                }
            }
        }

        /// <summary>
        /// Method for high minus low values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <returns>The high minus low values.</returns>
        public static double[] CalculateHighMinusLow(
            double[] highValues,
            double[] lowValues)
        {
            if (highValues == null || highValues.Length > lowValues.Length)
                return null;

            // Offset that lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;

            double[] source = new double[highValues.Length];
            for (int i = 0; i < highValues.Length; i++)
                source[i] = highValues[i] - lowValues[i + ind];
            return source;
        }

        /// <summary>
        /// Method for calculating historical volatility index values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be less than the amount of elements in dataValues parameter.</param>
        /// <param name="periodsPerYear">The amount of relevant periods in a year. i.e. for a daily OHLC data series this would be 365, and for an OHLC data series using one minute periods this value would be 365 * 24 * 60.</param>
        /// <param name="standardDeviations">The standard deviation value to use in the calculation.</param>
        /// <param name="useMovingAverage">If this parameter is TRUE, the historical volatility is calculated using a simple moving average calculation. Otherwise the standard deviation is calculated directly.</param>
        /// <returns>The Historical volatility index calculated values in an array.</returns>
        public static double[] CalculateHistoricalVolatilityIndex(
            double[] dataValues,
            int n,
            int periodsPerYear,
            double standardDeviations,
            bool useMovingAverage)
        {
            if (dataValues == null || n > dataValues.Length)
                return null;

            // Log returns ln(p[i + 1] / p[i]), one fewer than the data.
            double[] logValues = new double[dataValues.Length - 1];

            for (int i = 0; i < logValues.Length; i++)
                logValues[i] = dataValues[i] == 0 ? 0 : Math.Log(dataValues[i + 1] / dataValues[i]);

            // With MovingAverageType.None the deviation is over the raw log returns.
            double[] std = CalculateStandardDeviation(logValues, n, useMovingAverage ? MovingAverageType.SimpleMovingAverage : MovingAverageType.None);
            if (std == null)
                return null;
            double[] result = new double[std.Length];

            for (int i = 0; i < std.Length; i++)
                result[i] = 100 * standardDeviations * std[i] * Math.Sqrt(periodsPerYear);

            return result;
        }

        /// <summary>
        /// Method for ichimoku cloud.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="tenkanSenPeriodCount">A count of tenkan sen periods.</param>
        /// <param name="kijunSenPeriodCount">A count of kijun sen periods.</param>
        /// <param name="senkouSpanBPeriodCount">A count of senkou span b periods.</param>
        /// <param name="tenkanSenValues">After calling this method contains the tenkan sen values.</param>
        /// <param name="kijunSenValues">After calling this method contains the kijun sen values.</param>
        /// <param name="senkouSpanAValues">After calling this method contains the senkou span a values.</param>
        /// <param name="senkouSpanBValues">After calling this method contains the senkou span b values.</param>
        public static void CalculateIchimokuCloud(
            double[] highValues,
            double[] lowValues,
            int tenkanSenPeriodCount,
            int kijunSenPeriodCount,
            int senkouSpanBPeriodCount,
            out double[] tenkanSenValues,
            out double[] kijunSenValues,
            out double[] senkouSpanAValues,
            out double[] senkouSpanBValues)
        {
            // The arrays are allocated before the length checks, so an invalid period count makes
            // this line throw instead of returning.
            tenkanSenValues = new double[highValues.Length - tenkanSenPeriodCount + 1];
            kijunSenValues = new double[highValues.Length - kijunSenPeriodCount + 1];
            senkouSpanAValues = new double[highValues.Length - kijunSenPeriodCount + 1];
            senkouSpanBValues = new double[highValues.Length - senkouSpanBPeriodCount + 1];

            if (highValues.Length < tenkanSenPeriodCount || lowValues.Length < tenkanSenPeriodCount
                || highValues.Length < kijunSenPeriodCount || lowValues.Length < kijunSenPeriodCount
                || highValues.Length < senkouSpanBPeriodCount || lowValues.Length < senkouSpanBPeriodCount)
                return;

            if (highValues.Length > lowValues.Length)
                return;

            int tSInd = 0;
            int kSInd = 0;
            int sAInd = 0;
            int sBInd = 0;
            // Offset that lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;

            for (int i = 0; i < highValues.Length; i++)
            {
                // A line produces its first value once a full window of its period is available.
                if (i > tenkanSenPeriodCount - 2)
                {
                    double maxValue = -1;
                    double minValue = double.MaxValue;

                    for (int j = 0; j < tenkanSenPeriodCount; j++)
                    {
                        if (highValues[i - j] > maxValue)
                            maxValue = highValues[i - j];
                        if (lowValues[i - j + ind] < minValue)
                            minValue = lowValues[i - j + ind];
                    }

                    tenkanSenValues[tSInd] = (maxValue + minValue) / 2;
                    tSInd++;
                }

                if (i > kijunSenPeriodCount - 2)
                {
                    double maxValue = -1;
                    double minValue = double.MaxValue;

                    for (int j = 0; j < kijunSenPeriodCount; j++)
                    {
                        if (highValues[i - j] > maxValue)
                            maxValue = highValues[i - j];
                        if (lowValues[i - j + ind] < minValue)
                            minValue = lowValues[i - j + ind];
                    }
                    kijunSenValues[kSInd] = (maxValue + minValue) / 2;
                    // Span A averages the latest tenkan value with the current kijun value. It
                    // assumes the tenkan period is no longer than the kijun period, so tSInd is
                    // already past zero here.
                    senkouSpanAValues[sAInd] = (tenkanSenValues[tSInd - 1] + kijunSenValues[kSInd]) / 2;
                    kSInd++;
                    sAInd++;
                }

                if (i > senkouSpanBPeriodCount - 2)
                {
                    double maxValue = -1;
                    double minValue = double.MaxValue;

                    for (int j = 0; j < senkouSpanBPeriodCount; j++)
                    {
                        if (highValues[i - j] > maxValue)
                            maxValue = highValues[i - j];
                        if (lowValues[i - j + ind] < minValue)
                            minValue = lowValues[i - j + ind];
                    }
                    senkouSpanBValues[sBInd] = (maxValue + minValue) / 2;
                    sBInd++;
                }
            }
        }

        /// <summary>
        /// Method for intraday momentum index indicator values.
        /// </summary>
        /// <param name="openValues">The open values of a given OHLC data series.</param>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be less than or equal to the amount of elements in the closeValues parameter.</param>
        /// <returns>The Intraday momentum index values.</returns>
        public static double[] CalculateIntradayMomentumIndex(double[] openValues, double[] closeValues, int n)
        {
            if (closeValues == null || closeValues.Length > openValues.Length ||
                 n > closeValues.Length)
                return null;

            double[] result = new double[closeValues.Length - n + 1];
            // Offset that lines close[i] up with the tail of open.
            int ind = openValues.Length - closeValues.Length;

            for (int i = 0; i < closeValues.Length - n + 1; i++)
            {
                double tempPositive = 0;
                double tempNegative = 0;

                for (int j = 0; j < n; j++)
                {
                    double gain = 0;
                    double loss = 0;

                    // A bar whose close is below its open counts as a loss. Otherwise it counts as
                    // a gain, so equal open and close adds 0 gain.
                    if (closeValues[i + j] < openValues[i + j + ind])
                        loss = openValues[i + j + ind] - closeValues[i + j];
                    else
                        gain = closeValues[i + j] - openValues[i + j + ind];

                    tempPositive += gain;
                    tempNegative += loss;
                }

                // Gains as a percentage of total movement, in [0, 100]. No movement yields 0.
                result[i] = tempPositive + tempNegative == 0 ? 0 : tempPositive / (tempPositive + tempNegative) * 100;
            }
            return result;
        }

        /// <summary>
        /// Method for keltner channels.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCountEMA">A count of periods for EMA calculation.</param>
        /// <param name="periodCountATR">A count of periods for ATR calculation.</param>
        /// <param name="multiplier">The multiplier.</param>
        /// <param name="emaValues">After calling this method contains the EMA values.</param>
        /// <param name="upperValues">After calling this method contains the upper band values.</param>
        /// <param name="lowerValues">After calling this method contains the lower band values.</param>
        public static void CalculateKeltnerChannels(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int periodCountEMA,
            int periodCountATR,
            double multiplier,
            out double[] emaValues,
            out double[] upperValues,
            out double[] lowerValues)
        {
            emaValues = null;
            upperValues = null;
            lowerValues = null;

            if (closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                periodCountEMA > closeValues.Length ||
                periodCountATR > closeValues.Length)
                return;

            // The EMA is taken over the typical price, not the close.
            double[] TypicalPriceSet = CalculateTypicalPrice(highValues, lowValues, closeValues);
            emaValues = CalculateExponentialMovingAverage(TypicalPriceSet, periodCountEMA);

            double[] atrValues = CalculateAverageTrueRange(closeValues, highValues, lowValues, periodCountATR);

            if (emaValues != null && atrValues != null)
            {
                // The EMA and ATR series can differ in length. The longer one is trimmed at its
                // head so both end on the last bar.
                if (emaValues.Length < atrValues.Length)
                {
                    double[] temp = new double[emaValues.Length];
                    Array.Copy(atrValues, atrValues.Length - emaValues.Length, temp, 0, temp.Length);
                    atrValues = temp;
                }
                else if (atrValues.Length < emaValues.Length)
                {
                    double[] temp = new double[atrValues.Length];
                    Array.Copy(emaValues, emaValues.Length - atrValues.Length, temp, 0, temp.Length);
                    emaValues = temp;
                }

                upperValues = new double[emaValues.Length];
                lowerValues = new double[emaValues.Length];


                for (int i = 0; i < emaValues.Length; i++)
                {
                    // The channel width is a multiple of the ATR. For example, a multiplier of 2
                    // with an ATR of 1.5 gives an offset of 3.
                    upperValues[i] = emaValues[i] + multiplier * atrValues[i];
                    lowerValues[i] = emaValues[i] - multiplier * atrValues[i];
                }

            }
        }

        /// <summary>
        /// Method for calculating klinger volume oscillator.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="shortPeriodCount">A count of short periods.</param>
        /// <param name="longPeriodCount">A count of long periods.</param>
        /// <param name="signalPeriodCount">A count of signal periods.</param>
        /// <param name="movingAverageMA">The Type of the moving average for MA calculation.</param>
        /// <param name="movingAverageSignal">The Type of the moving average for signal calculation.</param>
        /// <param name="kvoValues">After calling this method this parameter contains the values for KVO indicator.</param>
        /// <param name="signalValues">After calling this method this parameter contains the values for signal values.</param>
        /// <param name="histogramValues">After calling this method this parameter contains the values for histogram indicator.</param>
        public static void CalculateKlingerVolumeOscillator(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            int shortPeriodCount,
            int longPeriodCount,
            int signalPeriodCount,
            MovingAverageType movingAverageMA,
            MovingAverageType movingAverageSignal,
            out double[] kvoValues,
            out double[] signalValues,
            out double[] histogramValues)
        {
            kvoValues = null;
            signalValues = null;
            histogramValues = null;

            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                highValues.Length != volumes.Length || shortPeriodCount > closeValues.Length ||
                longPeriodCount > closeValues.Length || signalPeriodCount > closeValues.Length)
                return;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            double[] tempSourceArray = new double[closeValues.Length - 1];

            // Trend is +1 when the sum of close, high and low rises from the previous bar, and -1
            // otherwise, including when it is unchanged.
            for (int i = 0; i < tempSourceArray.Length; i++)
                if (closeValues[i + 1] + highValues[i + 1 + ind] + lowValues[i + 1 + ind] >
                    closeValues[i] + highValues[i + ind] + lowValues[i + ind])
                    tempSourceArray[i] = 1;
                else
                    tempSourceArray[i] = -1;

            double[] newVolumes = new double[tempSourceArray.Length];

            // Signed volume is volume times the trend, scaled by 100.
            for (int i = 0; i < newVolumes.Length; i++)
                newVolumes[i] = volumes[i + 1 + ind] * tempSourceArray[i] * 100;

            // The full volume array goes along for volume-weighted averages, and there it is
            // trimmed at its head to the input length.
            double[] kvoShort = CalculateTechnicalIndicator(newVolumes, shortPeriodCount, movingAverageMA, volumes);
            double[] kvoLong = CalculateTechnicalIndicator(newVolumes, longPeriodCount, movingAverageMA, volumes);

            if (kvoShort == null || kvoLong == null)
                return;

            // The short and long averages can differ in length, so they are lined up at their
            // ends.
            kvoValues = new double[Math.Min(kvoShort.Length, kvoLong.Length)];

            for (int i = 0; i < kvoValues.Length; i++)
                if (kvoShort.Length < kvoLong.Length)
                    kvoValues[i] = kvoShort[i] - kvoLong[i + kvoLong.Length - kvoShort.Length];
                else
                    kvoValues[i] = kvoShort[i + kvoShort.Length - kvoLong.Length] - kvoLong[i];

            signalValues = CalculateTechnicalIndicator(kvoValues, signalPeriodCount, movingAverageSignal, volumes);

            // If the signal fails, the KVO is cleared too, so callers never get a KVO without its
            // signal.
            if (signalValues == null)
            {
                kvoValues = null;
                return;
            }

            histogramValues = new double[signalValues.Length];

            for (int i = 0; i < histogramValues.Length; i++)
                histogramValues[i] = kvoValues[i + kvoValues.Length - signalValues.Length] - signalValues[i];
        }

        /// <summary>
        /// Method for calculating kurtosis indicator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than one, but less than or equal to the amount of elements in the dataValues.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>The calculated kurtosis values.</returns>
        public static double[] CalculateKurtosis(double[] dataValues,
            int n,
            MovingAverageType movingAverageType)
        {
            if (dataValues == null || n < 1 || n > dataValues.Length)
                return null;

            double[] maValues = CalculateTechnicalIndicator(dataValues, n, movingAverageType);

            // The moving-average series must still hold at least n values for the deviation window
            // below.
            if (maValues == null || n > maValues.Length)
                return null;

            // With MovingAverageType.None the deviation is over the moving-average values
            // themselves.
            double[] standardDeviationValues = CalculateStandardDeviation(maValues, n, MovingAverageType.None);
            double[] result = new double[standardDeviationValues.Length];

            for (int i = 0; i < standardDeviationValues.Length; i++)
            {
                double sum = 0;
                // Window i of maValues starts at i, which matches deviation entry i, so both use
                // the same n values.
                for (int j = 0; j < n; j++)
                    sum += maValues[i + j];
                double average = sum / n;
                double tempSum = 0;

                for (int j = 0; j < n; j++)
                    tempSum += (maValues[i + j] - average) * (maValues[i + j] - average) * (maValues[i + j] - average) * (maValues[i + j] - average);

                // The fourth central moment sum divided by (n - 1) * sd^4. A zero deviation yields
                // 0.
                result[i] = standardDeviationValues[i] == 0 ? 0 : tempSum / ((n - 1) * standardDeviationValues[i] * standardDeviationValues[i] * standardDeviationValues[i] * standardDeviationValues[i]);
            }

            return result;
        }

        /// <summary>
        /// Method for linear regression.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="periodCount">The amount of periods to use in the calculation. This parameter has to be less than the amount of elements in the dataValues parameter.</param>
        /// <param name="lrSlopeValues">After calling the method contains slope values.</param>
        /// <param name="lrInterceptValues">After calling the method contains intercept values.</param>
        /// <param name="lrForecastValues">After calling the method contains forecast values.</param>
        /// <param name="lrR2Values">After calling the method contains R^2 values.</param>
        public static void CalculateLinearRegression(
            double[] dataValues,
            int periodCount,
            out double[] lrSlopeValues,
            out double[] lrInterceptValues,
            out double[] lrForecastValues,
            out double[] lrR2Values)
        {
            lrSlopeValues = null;
            lrInterceptValues = null;
            lrForecastValues = null;
            lrR2Values = null;

            if (dataValues == null || periodCount > dataValues.Length || periodCount < 1)
                return;

            // The x coordinates are bar indices 0 .. length - 1, so the slope is per bar.
            double[] xValues = new double[dataValues.Length];

            for (int i = 0; i < dataValues.Length; i++)
                xValues[i] = i;

            // Correlation of index against value over each window. Its square is R^2.
            double[] rValues = CalculateCorrelationCoefficient(xValues, dataValues, periodCount);

            if (rValues == null)
                return;

            lrSlopeValues = new double[dataValues.Length - periodCount + 1];
            lrInterceptValues = new double[dataValues.Length - periodCount + 1];
            lrForecastValues = new double[dataValues.Length - periodCount + 1];
            lrR2Values = new double[dataValues.Length - periodCount + 1];

            for (int i = 0; i < lrSlopeValues.Length; i++)
            {
                double tempA = 0;
                double tempB = 0;
                double tempC = 0;
                double tempD = 0;

                for (int j = 0; j < periodCount; j++)
                {
                    tempA += xValues[i + j];
                    tempB += dataValues[i + j];
                    tempC += xValues[i + j] * dataValues[i + j];
                    tempD += xValues[i + j] * xValues[i + j];
                }

                // The denominator is n * sum(x^2) - (sum x)^2. It is zero only for n = 1, where
                // every x in the window is the same.
                double slopeDenominator = periodCount * tempD - tempA * tempA;

                if (slopeDenominator == 0)
                    lrSlopeValues[i] = 0;
                else
                    lrSlopeValues[i] = (periodCount * tempC - tempA * tempB) / slopeDenominator;

                // Intercept = (sum y - slope * sum x) / n, with x measured in absolute bar
                // indices.
                lrInterceptValues[i] = (tempB - lrSlopeValues[i] * tempA) / periodCount;
                // The forecast evaluates the line at the bar after the window, i + periodCount.
                lrForecastValues[i] = lrSlopeValues[i] * (i + periodCount) + lrInterceptValues[i];
                lrR2Values[i] = rValues[i] * rValues[i];
            }
        }

        /// <summary>
        /// Method for calculating overall Moving average convergence/divergence indicator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="shortPeriod">The amount of periods to use for the fast moving average. This period length has to be shorter than the long period value, and it has to greater than zero.</param>
        /// <param name="longPeriod">The amount of periods to use for the slow moving average. This period length has to be longer than the short period value, and it has to greater than zero.</param>
        /// <param name="signalPeriod">The amount of periods to use in the calculation for the signal line. This has to be less than the amount of elements in the dataValues parameter and greater than zero.</param>
        /// <param name="movingAverageShort">The type of moving average to use in the calculation for the fast moving average.</param>
        /// <param name="movingAverageLong">The type of moving average to use in the calculation for the slow moving average.</param>
        /// <param name="movingAverageSignal">The type of moving average to use in the calculation for the signal line.</param>
        /// <param name="macdValues">After calling the method contains MACD values.</param>
        /// <param name="signalValues">After calling the method contains MACD signal values.</param>
        /// <param name="histogramValues">After calling the method contains MACD histogram values.</param>
        public static void CalculateMACD(
            double[] dataValues,
            int shortPeriod,
            int longPeriod,
            int signalPeriod,
            MovingAverageType movingAverageShort,
            MovingAverageType movingAverageLong,
            MovingAverageType movingAverageSignal,
            out double[] macdValues,
            out double[] signalValues,
            out double[] histogramValues)
        {
            macdValues = null;
            signalValues = null;
            histogramValues = null;

            double[] shortSMAValues = CalculateTechnicalIndicator(dataValues, shortPeriod, movingAverageShort);
            double[] longSMAValues = CalculateTechnicalIndicator(dataValues, longPeriod, movingAverageLong);

            if (shortSMAValues == null || longSMAValues == null)
                return;

            // The two averages can differ in length. The MACD keeps only the overlapping tail so
            // each value uses the same bar.
            int ind0 = longSMAValues.Length;
            int ind1 = shortSMAValues.Length;
            int count = ind0;

            if (ind1 < count)
                count = ind1;

            macdValues = new double[count];

            // For example, with 100 points, an EMA of 12 gives 89 values and an EMA of 26 gives
            // 75. The short series is read from index 14.
            for (int i = 0; i < count; i++)
                macdValues[i] = shortSMAValues[ind1 - count + i] - longSMAValues[ind0 - count + i];

            signalValues = CalculateTechnicalIndicator(macdValues, signalPeriod, movingAverageSignal);

            // If the signal fails, the MACD is cleared too, so the outputs are either all set or
            // all null.
            if (signalValues == null)
            {
                macdValues = null;
                return;
            }

            int ind2 = signalValues.Length;
            int count2 = count;

            if (ind2 < count2)
                count2 = ind2;

            histogramValues = new double[count2];

            // The histogram is MACD minus signal, lined up at the end of both series.
            for (int i = 0; i < count2; i++)
                histogramValues[i] = macdValues[count - count2 + i] - signalValues[ind2 - count2 + i];
        }

        /// <summary>
        /// Method for calculating market facilitation index values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="mfiValues">After calling this method contains the MFI values.</param>
        /// <param name="histogramColors">After calling this method contains the histogram colors.</param>
        public static void CalculateMarketFacilitationIndex(
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            out double[] mfiValues,
            out int[] histogramColors)
        {
            mfiValues = null;
            histogramColors = null;

            if (highValues == null || highValues.Length > lowValues.Length ||
                lowValues.Length != volumes.Length)
                return;


            // Offset that lines high[i] up with the tail of low and volume.
            int ind = lowValues.Length - highValues.Length;
            mfiValues = new double[highValues.Length];
            histogramColors = new int[highValues.Length];

            for (int i = 0; i < highValues.Length; i++)
            {
                // Zero volume gives an MFI of 0 instead of dividing by zero.
                if (volumes[i + ind] == 0)
                    mfiValues[i] = 0;
                else
                    mfiValues[i] = (highValues[i] - lowValues[i + ind]) / volumes[i + ind];
                // Colour codes: 1 when volume and MFI both rise (and for the first bar), 4 when
                // both fall, 2 when volume falls and MFI rises, 3 for every other case, including
                // ties.
                if (i == 0)
                    histogramColors[i] = 1;
                else if (volumes[i + ind] > volumes[i - 1 + ind] && mfiValues[i] > mfiValues[i - 1])
                    histogramColors[i] = 1;
                else if (volumes[i + ind] < volumes[i - 1 + ind] && mfiValues[i] < mfiValues[i - 1])
                    histogramColors[i] = 4;
                else if (volumes[i + ind] < volumes[i - 1 + ind] && mfiValues[i] > mfiValues[i - 1])
                    histogramColors[i] = 2;
                else
                    histogramColors[i] = 3;
            }
        }

        /// <summary>
        /// Method for calculating mass index technical indicator values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The sum period count. The parameter has to be less than or equal to the additional elements contained in the low values.</param>
        /// <returns>The mass index technical indicator values in an array.</returns>
        public static double[] CalculateMassIndex(double[] highValues, double[] lowValues, int n)
        {
            if (highValues.Length > lowValues.Length || n > highValues.Length)
                return null;

            // Offset that lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;
            double[] difference = new double[highValues.Length];

            for (int i = 0; i < highValues.Length; i++)
                difference[i] = highValues[i] - lowValues[i + ind];

            // Fixed 9-period EMAs. The double EMA drops 16 points in total and needs more than 17
            // bars.
            double[] EMA9 = CalculateExponentialMovingAverage(difference, 9);
            if (EMA9 == null)
                return null;

            double[] EMA9EMA9 = CalculateExponentialMovingAverage(EMA9, 9);
            if (EMA9EMA9 == null)
                return null;

            double[] EMARatio = new double[EMA9EMA9.Length];

            for (int i = 0; i < EMA9EMA9.Length; i++)
                EMARatio[i] = EMA9EMA9[i] == 0 ? 0 : EMA9[i + EMA9.Length - EMA9EMA9.Length] / EMA9EMA9[i];

            if (n > EMARatio.Length)
                return null;

            // Sums n consecutive ratios. A flat market gives ratios near 1, so the sum is close to
            // n.
            double[] result = new double[EMARatio.Length - n + 1];

            for (int i = 0; i < result.Length; i++)
                for (int j = 0; j < n; j++)
                    result[i] += EMARatio[i + j];

            return result;
        }

        /// <summary>
        /// Method for calculating median price.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series. </param>
        /// <returns>The median price values.</returns>
        public static double[] CalculateMedianPrice(
            double[] highValues,
            double[] lowValues)
        {
            if (highValues == null || highValues.Length > lowValues.Length)
                return null;

            // Offset that lines high[i] up with the tail of low.
            int ind = lowValues.Length - highValues.Length;

            double[] source = new double[highValues.Length];
            for (int i = 0; i < highValues.Length; i++)
                source[i] = (highValues[i] + lowValues[i + ind]) / 2;
            return source;
        }

        /// <summary>
        /// Method for momentum oscillator technical indicator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the ROC calculations. This parameter has to be less than or equal to the amount of elements in the dataValues parameter.</param>
        /// <returns>Momentum index technical indicator values</returns>
        public static double[] CalculateMomentumOscillator(double[] dataValues, int n)
        {
            if (dataValues == null || n > dataValues.Length)
                return null;

            // Each value compares a point with the one n steps later, giving length - n values.
            double[] result = new double[dataValues.Length - n];

            for (int i = 0; i < result.Length; i++)
                result[i] = dataValues[i] == 0 ? 0 : dataValues[i + n] / dataValues[i];

            return result;
        }

        /// <summary>
        /// Method for money flow index technical indicator values.
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volumes of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <returns>The Money Flow index technical indicator values.</returns>
        public static double[] CalculateMoneyFlowIndex(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            int n)
        {
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || highValues.Length != volumes.Length)
                return null;

            if (n > closeValues.Length)
                return null;

            // The first n bars only fill the window.
            int tempResultCount = closeValues.Length - n;
            // Offset that lines close[i] up with the tail of high, low and volume.
            int ind = highValues.Length - closeValues.Length;
            double[] result = new double[tempResultCount];
            double[] medPrice = new double[closeValues.Length];
            double[] rawMoneyFlow = new double[closeValues.Length];

            for (int i = 0; i < closeValues.Length; i++)
                medPrice[i] = (closeValues[i] + highValues[i + ind] + lowValues[i + ind]) / 3;

            for (int i = 0; i < closeValues.Length; i++)
                rawMoneyFlow[i] = medPrice[i] * volumes[i + ind];

            int resultIndex = 0;

            for (int i = n; i < closeValues.Length; i++)
            {
                double positiveMoneyFlow = 0;
                double negativeMoneyFlow = 0;

                for (int j = 0; j < n; j++)
                {
                    // Each bar's flow counts as positive or negative by comparison with the bar
                    // before it. An unchanged price counts in neither.
                    if (medPrice[i - j] < medPrice[i - j - 1])
                        negativeMoneyFlow += rawMoneyFlow[i - j];
                    if (medPrice[i - j] > medPrice[i - j - 1])
                        positiveMoneyFlow += rawMoneyFlow[i - j];
                }

                // Positive flow with no negative flow gives an infinite ratio and hence an MFI of
                // 100. No flow at all gives a ratio of 0 and an MFI of 0.
                double moneyFlowRatio = negativeMoneyFlow == 0 ? (positiveMoneyFlow == 0 ? 0 : double.PositiveInfinity) : positiveMoneyFlow / negativeMoneyFlow;
                // MFI = 100 - 100 / (1 + ratio). For example, a ratio of 3 gives 75.
                result[resultIndex++] = 100 - (100 / (1 + moneyFlowRatio));
            }

            return result;
        }

        /// <summary>
        /// Method for calculating moving average envelopes.
        /// </summary>
        /// <param name="dataValues">The input data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <param name="percentage">The percentage to use in the envelope calculation.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <param name="midValues">After calling this method contains the mid values.</param>
        /// <param name="upperValues">After calling this method contains the upper values.</param>
        /// <param name="lowerValues">After calling this method contains the lower values.</param>
        public static void CalculateMovingAverageEnvelopes(
            double[] dataValues,
            int n,
            double percentage,
            MovingAverageType movingAverageType,
            out double[] midValues, 
            out double[] upperValues,
            out double[] lowerValues
            )
        {
            midValues = null;
            upperValues = null;
            lowerValues = null;

            if (dataValues == null || n > dataValues.Length)
                return;

            midValues = CalculateTechnicalIndicator(dataValues, n, movingAverageType);

            if (midValues != null)
            {
                upperValues = new double[midValues.Length];
                lowerValues = new double[midValues.Length];

                for (int i = 0; i < midValues.Length; i++)
                {
                    // Same envelope rule as the high and low bands: plus and minus a fixed
                    // percentage of the average.
                    upperValues[i] = midValues[i] * (1 + percentage / 100);
                    lowerValues[i] = midValues[i] * (1 - percentage / 100);
                }
            }
        }

        /// <summary>
        /// Method for calculating negative volume index values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <returns>The calculated values.</returns>
        public static double[] CalculateNegativeVolumeIndex(
            double[] dataValues,
            double[] volumes)
        {
            if (dataValues == null || dataValues.Length > volumes.Length)
                return null;

            // Offset that lines data[i] up with the tail of volume.
            int ind = volumes.Length - dataValues.Length;
            double[] result = new double[dataValues.Length];

            for (int i = 0; i < dataValues.Length; i++)
            {
                // The index starts at 1000 and only moves on bars where volume falls.
                if (i == 0)
                    result[i] = 1000;
                else if (volumes[i + ind] < volumes[i - 1 + ind] && dataValues[i - 1] * result[i - 1] != 0)
                    result[i] = result[i - 1] + (dataValues[i] - dataValues[i - 1]) / dataValues[i - 1] * result[i - 1];
                else
                    result[i] = result[i - 1];
            }
            return result;
        }

        /// <summary>
        /// Method for calculating On Balance Volume values.
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="volumes">The volumes of a given OHLC data series.</param>
        /// <param name="startOBV">The starting OBV value. The default value is zero.</param>
        /// <returns>Returns the OBV values.</returns>
        public static double[] CalculateOnBalanceVolume(
            double[] closeValues,
            double[] volumes,
            double startOBV = 0)
        {
            // With no null checks, a null array throws. Empty closes throw at result[0].
            if (closeValues.Length > volumes.Length)
                return null;

            int ind = volumes.Length - closeValues.Length;
            double[] result = new double[closeValues.Length];

            // A non-zero start value is treated as a reference price as well as the starting
            // total: the first bar is compared with it.
            if (startOBV != 0)
            {
                if (closeValues[0] > startOBV)
                    result[0] = startOBV + volumes[ind];
                else if (closeValues[0] < startOBV)
                    result[0] = startOBV - volumes[ind];
                else
                    result[0] = startOBV;
            }
            else
                result[0] = volumes[ind];

            for (int i = 1; i < closeValues.Length; i++)
            {
                // Volume is added on an up close and subtracted on a down close. An unchanged
                // close leaves the total as it was.
                if (closeValues[i] > closeValues[i - 1])
                    result[i] = result[i - 1] + volumes[i + ind];
                else if (closeValues[i] < closeValues[i - 1])
                    result[i] = result[i - 1] - volumes[i + ind];
                else
                    result[i] = result[i - 1];
            }
            return result;
        }

        /// <summary>
        /// Method for parabolic Stop and Reverse values.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="accelerationFactor">The acceleration factor.</param>
        /// <param name="maximumAccelerationFactor">The maximum acceleration factor.</param>
        /// <returns>The calculated values.</returns>
        public static double[] CalculateParabolicSAR(
            double[] highValues,
            double[] lowValues,
            double accelerationFactor,
            double maximumAccelerationFactor)
        {
            if (highValues.Length > lowValues.Length)
                return null;

            int ind = lowValues.Length - highValues.Length;
            // The first two bars seed the SAR, so output i belongs to bar i + 2. At least three
            // bars are needed.
            double[] result = new double[highValues.Length - 2];
            double accFactor = accelerationFactor;
            double EP = 0;
            bool buySignal = false;

            // The initial direction comes from whether the second high exceeds the first.
            if (highValues[1] > highValues[0])
            {
                buySignal = true;
                result[0] = Math.Min(lowValues[ind], lowValues[1 + ind]);
                EP = Math.Max(highValues[0], highValues[1]);
                // If the third bar's low already breaks the seed SAR, the trend flips immediately
                // and the SAR moves to the extreme point.
                if (result[0] > lowValues[2 + ind])
                {
                    result[0] = Math.Max(EP, highValues[2]);
                    EP = lowValues[2 + ind];
                    accFactor = accelerationFactor;
                    buySignal = false;
                }
            }
            else
            {
                result[0] = Math.Max(highValues[0], highValues[1]);
                EP = Math.Min(lowValues[ind], lowValues[1 + ind]);
                if (result[0] < highValues[2])
                {
                    result[0] = Math.Min(EP, lowValues[2 + ind]);
                    EP = highValues[2];
                    accFactor = accelerationFactor;
                    buySignal = true;
                }
            }
            for (int i = 1; i < result.Length; i++)
            {
                if (buySignal)
                {
                    result[i] = result[i - 1] + accFactor * (EP - result[i - 1]);
                    // In an uptrend the SAR may not rise above the lows of the two bars before the
                    // one being tested.
                    result[i] = Math.Min(result[i], Math.Min(lowValues[i + 1 + ind], lowValues[i + ind]));
                    // A low below the SAR reverses to a downtrend. The SAR jumps to the extreme
                    // high and the acceleration factor resets.
                    if (result[i] > lowValues[i + 2 + ind])
                    {
                        result[i] = Math.Max(EP, highValues[i + 2]);
                        EP = lowValues[i + 2 + ind];
                        accFactor = accelerationFactor;
                        buySignal = false;
                    }
                    else if (highValues[i + 2] > EP)
                    {
                        EP = highValues[i + 2];
                        accFactor = Math.Min(accFactor + accelerationFactor, maximumAccelerationFactor);
                    }
                }
                else
                {
                    result[i] = result[i - 1] - accFactor * (result[i - 1] - EP);
                    // The downtrend clamp reads highValues[i] and highValues[i + 1] without the
                    // ind offset used for lows.
                    result[i] = Math.Max(result[i], Math.Max(highValues[i + 1], highValues[i]));
                    if (result[i] < highValues[i + 2])
                    {
                        result[i] = Math.Min(EP, lowValues[i + 2 + ind]);
                        EP = highValues[i + 2];
                        accFactor = accelerationFactor;
                        buySignal = true;
                    }
                    else if (lowValues[i + 2 + ind] < EP)
                    {
                        EP = lowValues[i + 2 + ind];
                        accFactor = Math.Min(accFactor + accelerationFactor, maximumAccelerationFactor);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Method for calculating percentage price oscillator values.
        /// </summary>
        /// <param name="values">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="longPeriod">The amount of periods to use for the long EMA.</param>
        /// <param name="shortPeriod">The amount of periods to use for the short EMA.</param>
        /// <param name="signalPeriod">The amount of periods to use for the signal line EMA.</param>
        /// <param name="ppoValues">After calling this method contains the PPO values.</param>
        /// <param name="signalValues">After calling this method contains the signal values.</param>
        /// <param name="histogramValues">After calling this method contains the histogram values.</param>
        /// <returns>True if the values were calculated, otherwise false.</returns>
        public static bool CalculatePercentagePriceOscillator(double[] values,
                                                              int longPeriod,
                                                              int shortPeriod,
                                                              int signalPeriod,
                                                              out double[] ppoValues,
                                                              out double[] signalValues,
                                                              out double[] histogramValues)
        {
            int count = values.Length;
            ppoValues = null;
            signalValues = null;
            histogramValues = null;

            // Both EMAs need at least their period. The EMA itself needs one point more and
            // returns null otherwise.
            if (count < longPeriod || count < shortPeriod)
                return false;

            double[] longEMAValues = CalculateExponentialMovingAverage(values, longPeriod);
            if (longEMAValues == null) return false;

            int ind0 = longEMAValues.Length;

            double[] shortEMAValues = CalculateExponentialMovingAverage(values, shortPeriod);
            if (shortEMAValues == null) return false;

            int ind1 = shortEMAValues.Length ;

            // The EMAs are lined up at their last bar and only the overlap is kept.
            int newCount = Math.Min(ind1, ind0);

            ppoValues = new double[newCount];

            for (int i = 0; i < newCount; i++)
                if (longEMAValues[ind0 - newCount + i] == 0)
                    ppoValues[i] = 0;
                else
                    ppoValues[i] = (shortEMAValues[ind1 - newCount + i] - longEMAValues[ind0 - newCount + i]) / longEMAValues[ind0 - newCount + i] * 100.0;

            signalValues = CalculateExponentialMovingAverage(ppoValues, signalPeriod);
            // On this failure ppoValues stays set while the method reports false.
            if (signalValues == null) return false;

            int ind2 = signalValues.Length;

            int newCount2 = Math.Min(newCount, ind2);

            histogramValues = new double[newCount2];

            for (int i = 0; i < newCount2; i++)
                histogramValues[i] = ppoValues[newCount - newCount2 + i] - signalValues[ind2 - newCount2 + i];

            return true;
        }

        /// <summary>
        /// Method for performance index technical indicator values
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <returns>The performance index values relative to the first value.</returns>
        public static double[] CalculatePerformanceIndex(double[] dataValues)
        {
            // The first value is the base for every ratio, so zero is rejected. An empty array
            // throws here.
            if (dataValues == null || dataValues[0] == 0)
                return null;

            double[] result = new double[dataValues.Length];

            for (int i = 0; i < dataValues.Length; i++)
                result[i] = (dataValues[i] - dataValues[0]) / dataValues[0];

            return result;
        }

        /// <summary>
        /// Method for calculating positive volume index values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <returns>The calculated values.</returns>
        public static double[] CalculatePositiveVolumeIndex(
            double[] dataValues,
            double[] volumes)
        {
            if (dataValues == null || dataValues.Length > volumes.Length)
                return null;

            int ind = volumes.Length - dataValues.Length;
            double[] result = new double[dataValues.Length];

            for (int i = 0; i < dataValues.Length; i++)
            {
                if (i == 0)
                    result[i] = 1000;
                else if (volumes[i + ind] > volumes[i - 1 + ind] && dataValues[i - 1] * result[i - 1] != 0)
                    result[i] = result[i - 1] + (dataValues[i] - dataValues[i - 1]) / dataValues[i - 1] * result[i - 1];
                else
                    result[i] = result[i - 1];
            }
            return result;
        }

        /// <summary>
        /// Method for pretty good oscillator technical indicator values
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCountMA">The amount of periods to use in the calculation for the moving average.</param>
        /// <param name="periodCountATR">The amount of periods to use in the calculation for the average true range indicator.</param>
        /// <param name="movingAverageMA">The type of moving average to use in the calculation for the moving average.</param>
        /// <param name="movingAverageATR">The type of moving average to use in the calculation for the average true range indicator.</param>
        /// <returns>Calculated values</returns>
        public static double[] CalculatePrettyGoodOscillator(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int periodCountMA,
            int periodCountATR,
            MovingAverageType movingAverageMA,
            MovingAverageType movingAverageATR)
        {
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || periodCountMA > closeValues.Length ||
                periodCountATR > closeValues.Length)
                return null;

            // The ATR is smoothed with the MA period, not the ATR period.
            double[] maValues = CalculateTechnicalIndicator(closeValues, periodCountMA, movingAverageMA);
            double[] atrValues = CalculateAverageTrueRange(closeValues, highValues, lowValues, periodCountATR);

            if (maValues == null || atrValues == null)
                return null;

            double[] maOfATRValues = CalculateTechnicalIndicator(atrValues, periodCountMA, movingAverageATR);
            if (maOfATRValues == null)
                return null;

            // The close and its average are lined up with the smoothed ATR at the last bar.
            int count = Math.Min(maValues.Length, maOfATRValues.Length);
            double[] result = new double[count];

            for (int i = 0; i < count; i++)
                result[i] = maOfATRValues[i] == 0 ? 0 : (closeValues[i + closeValues.Length - count] -
                    maValues[i + maValues.Length - count]) / maOfATRValues[i];

            return result;
        }

        /// <summary>
        /// Method for price volume trend values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <returns>The result Price Volume Trend values.</returns>
        public static double[] CalculatePriceVolumeTrend(
            double[] dataValues,
            double[] volumes)
        {
            if (dataValues == null || dataValues.Length > volumes.Length)
                return null;

            // Offset that lines data[i] up with the tail of volume.
            int ind = volumes.Length - dataValues.Length;
            double[] result = new double[dataValues.Length];

            for (int i = 0; i < dataValues.Length; i++)
            {
                if (i == 0)
                    result[i] = 0;
                else
                    result[i] = dataValues[i - 1] == 0 ? 0 : result[i - 1] + volumes[i + ind] * (dataValues[i] - dataValues[i - 1]) / dataValues[i - 1];
            }

            return result;
        }

        /// <summary>
        /// Method for calculating prime number bands.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="upperValues">The upper band.</param>
        /// <param name="lowerValues">The lower band.</param>
        public static void CalculatePrimeNumberBands(
            double[] dataValues,
            out double[] upperValues,
            out double[] lowerValues)
        {
            upperValues = null;
            lowerValues = null;

            if (dataValues == null)
                return;

            upperValues = new double[dataValues.Length];
            lowerValues = new double[dataValues.Length];

            for (int i = 0; i < dataValues.Length; i++)
            {
                // Below 2 the upper band is the smallest prime, 2.
                if (dataValues[i] < 2)
                    upperValues[i] = 2;
                else if ((int)Math.Round(dataValues[i]) == 2)
                    upperValues[i] = 3;
                else
                {
                    // The search climbs from the ceiling to the first prime at or above the value.
                    int ind = (int)Math.Ceiling(dataValues[i]);
                    while (!isPrimeNumber(ind))
                        ind++;

                    upperValues[i] = ind;
                }

                // At or below 2 there is no prime under the value, so the lower band is 0.
                if (dataValues[i] <= 2)
                    lowerValues[i] = 0;
                else
                {
                    // The search descends from the floor to the largest prime at or below the
                    // value. It stops at 2 or 3 at the latest.
                    int ind = (int)Math.Floor(dataValues[i]);
                    while (!isPrimeNumber(ind))
                        ind--;

                    lowerValues[i] = ind;
                }
            }
        }

        /// <summary>
        /// Method for prime number oscillator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <returns>Calculated values.</returns>
        public static double[] CalculatePrimeNumberOscillator(double[] dataValues)
        {
            if (dataValues == null)
                return null;

            double[] result = new double[dataValues.Length];


            for (int i = 0; i < result.Length; i++)
            {
                double temp0;
                double temp1;

                // Small values just round. Everything above 3 is measured against its nearest
                // primes.
                if (dataValues[i] <= 3)
                    result[i] = Math.Round(dataValues[i]);
                else
                {
                    int ind = (int)Math.Floor(dataValues[i]);
                    while (!isPrimeNumber(ind))
                        ind--;

                    int ind2 = (int)Math.Ceiling(dataValues[i]);
                    while (!isPrimeNumber(ind2))
                        ind2++;

                    temp0 = dataValues[i] - ind;
                    temp1 = ind2 - dataValues[i];

                    // Distance to the nearer prime, signed: positive when above the lower prime,
                    // negative when below the upper one. A tie picks the upper prime.
                    if (temp0 < temp1)
                        result[i] = dataValues[i] - ind;
                    else
                        result[i] = dataValues[i] - ind2;
                }

            }

            return result;
        }

        /// <summary>
        /// Method for Q Stick technical indicator values.
        /// </summary>
        /// <param name="openValues">The open values of a given OHLC data series.</param>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be less than or equal to the amount of elements in the openValues and closeValues parameters.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>The Q Stick technical indicator values in an array.</returns>
        public static double[] CalculateQStick(double[] openValues, double[] closeValues, int n, MovingAverageType movingAverageType)
        {
            if (closeValues == null || closeValues.Length > openValues.Length || n > closeValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of open.
            int ind = openValues.Length - closeValues.Length;
            double[] diffArray = new double[closeValues.Length];

            for (int i = 0; i < closeValues.Length; i++)
                diffArray[i] = closeValues[i] - openValues[i + ind];

            return CalculateTechnicalIndicator(diffArray, n, movingAverageType);
        }

        /// <summary>
        /// Method for rainbow oscillator.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="periodCount">The amount of periods to use in the calculation for the moving averages. This parameter has to be less than or equal to the amount of elements in the dataValues parameter and larger than zero.</param>
        /// <param name="lookbackPeriods">The amount of periods to look back in the moving averages to use in the range calculation. This parameter has to be less than or equal to the amount of elements in the dataValues parameter and larger than zero.</param>
        /// <param name="smoothingLevels">The amount of smoothing levels to use to calculate the moving averages. Each level calculates moving averages from the data series and the previous data series created in the moving average calculation. This has to be larger than zero.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <param name="oscillatorValues">After calling this method this parameter contains the oscillator values.</param>
        /// <param name="highValues">After calling this method this parameter contains the high values.</param>
        /// <param name="lowValues">After calling this method this parameter contains the low values.</param>
        public static void CalculateRainbowOscillator(
            double[] dataValues,
            int periodCount,
            int lookbackPeriods,
            int smoothingLevels,
            MovingAverageType movingAverageType,
            out double[] oscillatorValues,
            out double[] highValues,
            out double[] lowValues)
        {
            oscillatorValues = null;
            highValues = null;
            lowValues = null;

            if (dataValues == null || periodCount > dataValues.Length)
                return;

            List<double[]> movingAverages = new List<double[]>();
            double[] tempMA = dataValues;
            bool isCalculated = true;

            // Each level averages the previous level, so every level is shorter than the one
            // before it.
            for (int i = 0; i < smoothingLevels; i++)
            {
                double[] result = CalculateTechnicalIndicator(tempMA, periodCount, movingAverageType);
                if (result == null)
                {
                    isCalculated = false;
                    break;
                }
                tempMA = result;
                movingAverages.Add(result);
            }

            if (!isCalculated)
                return;

            // The deepest level is the shortest, so its length sets the output size.
            oscillatorValues = new double[movingAverages[smoothingLevels - 1].Length];
            highValues = new double[oscillatorValues.Length];
            lowValues = new double[oscillatorValues.Length];

            for (int i = 0; i < oscillatorValues.Length; i++)
            {
                double[] tempValues = new double[smoothingLevels];

                for (int j = 0; j < smoothingLevels; j++)
                {
                    // Every level is lined up with the deepest level at its end.
                    int ind = movingAverages[j].Length - movingAverages[smoothingLevels - 1].Length;
                    tempValues[j] = movingAverages[j][i + ind];
                }

                double maxMA = tempValues.Max();
                double minMA = tempValues.Min();

                double maxPriceInterval = -1;
                double minPriceInterval = double.MaxValue;
                // Offset from the deepest level back into the raw data, so bar i here matches
                // dataValues[ind2 + i].
                int ind2 = dataValues.Length - movingAverages[smoothingLevels - 1].Length;

                for (int j = 0; j < lookbackPeriods; j++)
                {
                    // If the look-back would run before the first data point, the method returns
                    // with partly filled outputs.
                    if (i + ind2 - j < 0)
                    {
                        isCalculated = false;
                        break;
                    }

                    if (dataValues[i + ind2 - j] > maxPriceInterval)
                        maxPriceInterval = dataValues[i + ind2 - j];
                    if (dataValues[i + ind2 - j] < minPriceInterval)
                        minPriceInterval = dataValues[i + ind2 - j];
                }

                if (!isCalculated)
                    return;

                // A flat price range gives zeros instead of dividing by zero.
                if (maxPriceInterval - minPriceInterval == 0)
                {
                    oscillatorValues[i] = 0;
                    highValues[i] = 0;
                    lowValues[i] = 0;
                    continue;
                }

                // Price minus the mean of all levels, as a percentage of the price range over the
                // look-back.
                oscillatorValues[i] = 100 * ((dataValues[ind2 + i] - tempValues.Average()) / (maxPriceInterval - minPriceInterval));
                highValues[i] = 100 * ((maxMA - minMA) / (maxPriceInterval - minPriceInterval));
                // The low band mirrors the high band around zero.
                lowValues[i] = -1 * highValues[i];
            }
        }

        /// <summary>
        /// Method for random walk index.
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <param name="rwiHighValues">>After calling this method this parameter contains the array with RWIHigh values.</param>
        /// <param name="rwiLowValues">>After calling this method this parameter contains the array with RWILow values</param>
        public static void CalculateRandomWalkIndex(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int n,
            out double[] rwiHighValues,
            out double[] rwiLowValues)
        {
            rwiHighValues = null;
            rwiLowValues = null;

            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || n > closeValues.Length)
                return;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            double[][] atrValues = new double[n][];
            bool inTrouble = true;

            for (int i = 0; i < n; i++)
            {
                // One ATR series per look-back length 1..n, so each distance can be scaled by its
                // own ATR.
                atrValues[i] = CalculateAverageTrueRange(closeValues, highValues, lowValues, i + 1);
                if (atrValues[i] == null)
                {
                    // Despite its name, inTrouble is true while every ATR succeeds and false on a
                    // failure.
                    inTrouble = false;
                    break;
                }
            }

            if (!inTrouble)
                return;

            // The first n bars only fill the look-back, giving length - n values.
            rwiHighValues = new double[closeValues.Length - n];
            rwiLowValues = new double[closeValues.Length - n];

            for (int i = 0; i < rwiHighValues.Length; i++)
            {
                double[] temp0 = new double[n];
                double[] temp1 = new double[n];
                for (int j = 0; j < n; j++)
                {
                    // Each distance is divided by ATR * sqrt(j + 1), the expected range of a j + 1
                    // step random walk. The ATR is read at the current bar, index i + n - j.
                    temp0[j] = (highValues[i + n + ind] - lowValues[i + n - 1 - j + ind]) / (atrValues[j][i + n - j] * Math.Sqrt(j + 1));
                    temp1[j] = (lowValues[i + n + ind] - highValues[i + n - 1 - j + ind]) / (atrValues[j][i + n - j] * Math.Sqrt(j + 1));
                }
                // The output keeps the strongest reading over all look-back lengths.
                rwiHighValues[i] = temp0.Max();
                rwiLowValues[i] = temp1.Min();
            }
        }

        /// <summary>
        /// Method for range action verification index.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="periodCountShort">The amount of periods to use in the calculation for the short moving average. This parameter has to be less than or equal to the amount of elements in the dataValues parameter and larger than zero.</param>
        /// <param name="periodCountLong">The amount of periods to use in the calculation for the long moving average. This parameter has to be less than or equal to the amount of elements in the dataValues parameter and larger than zero.</param>
        /// <param name="movingAverageShort">The type of moving average to use in the calculation for the short moving average.</param>
        /// <param name="movingAverageLong">The type of moving average to use in the calculation for the long moving average.</param>
        /// <returns>The calculated values for the RAVI indicator.</returns>
        public static double[] CalculateRangeActionVerificationIndex(
            double[] dataValues,
            int periodCountShort,
            int periodCountLong,
            MovingAverageType movingAverageShort,
            MovingAverageType movingAverageLong)
        {
            if (dataValues == null || periodCountShort > dataValues.Length || periodCountLong > dataValues.Length)
                return null;

            double[] shortMA = CalculateTechnicalIndicator(dataValues, periodCountShort, movingAverageShort);
            double[] longMA = CalculateTechnicalIndicator(dataValues, periodCountLong, movingAverageLong);

            if (shortMA == null || longMA == null)
                return null;

            // The two averages are lined up at their last bar.
            int count = Math.Min(shortMA.Length, longMA.Length);
            int ind = Math.Abs(longMA.Length - shortMA.Length);

            double[] result = new double[count];

            if (shortMA.Length >= longMA.Length)
                for (int i = 0; i < count; i++)
                    result[i] = longMA[i] == 0 ? 0 : 100 * (shortMA[i + ind] - longMA[i]) / longMA[i];
            else
                for (int i = 0; i < count; i++)
                    result[i] = longMA[i + ind] == 0 ? 0 : 100 * (shortMA[i] - longMA[i + ind]) / longMA[i + ind];

            return result;
        }

        /// <summary>
        /// Method for calculating rate of change values.
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series or an index.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <returns>ROC values.</returns>
        public static double[] CalculateRateOfChange(
            double[] closeValues,
            int n)
        {
            if (n < 1 || n > closeValues.Length)
                return null;

            // Each value compares a point with the one n steps earlier, giving length - n values.
            double[] result = new double[closeValues.Length - n];

            for (int i = n; i < closeValues.Length; i++)
                result[i - n] = closeValues[i-n] == 0 ? 0 : (closeValues[i] - closeValues[i - n])/ closeValues[i - n] * 100;

            return result;
        }

        /// <summary>
        /// Method for calculating relative strength index values.
        /// </summary>
        /// <param name="values">The close values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be between 1 and the amount of elements in values.</param>
        /// <returns>Returns the RSI values.</returns>
        public static double[] CalculateRelativeStrengthIndex(
            double[] values,
            int n)
        {
            if (n > values.Length || n < 1)
                return null;

            int count = values.Length;
            // The first n values seed the averages, giving length - n outputs.
            int newCount = count - n;

            double[] uChanges = new double[count];
            double[] dChanges = new double[count];

            double[] result = new double[newCount];

            int resultIndex = 0;

            // Index 0 is left at zero in both arrays because it has no predecessor.
            for (int i = 1; i < count; i++)
            {
                double valueDelta = values[i] - values[i - 1];

                if (valueDelta > 0)
                {
                    uChanges[i] = valueDelta;
                    dChanges[i] = 0;
                }
                else
                {
                    dChanges[i] = -valueDelta;
                    uChanges[i] = 0;
                }
            }

            double sumU = 0;
            double sumD = 0;

            // The seed uses changes 1..n, the first n price moves.
            for (int i = 1; i < n + 1; i++)
            {
                sumU += uChanges[i];
                sumD += dChanges[i];
            }

            // Initial average gain and loss are plain means. Later steps use Wilder smoothing.
            double smoothPlus = sumU / n;
            double smoothMinus = sumD / n;
            // With no losses in the seed the ratio is infinite in floating point, which gives an
            // RSI of 100.
            double smoothDiv = smoothPlus / smoothMinus;

            double test = 100 - (100 / (1 + smoothDiv));

            result[resultIndex++] = test;

            for (int i = n + 1; i < count; i++)
            {
                // Wilder smoothing: (previous * (n - 1) + current) / n.
                double smoothPlusTemp = (smoothPlus * (n - 1) + uChanges[i]) / n;
                double smoothMinusTemp = (smoothMinus * (n - 1) + dChanges[i]) / n;
                // The ratio uses the unscaled numerators. The 1/n factor cancels, so the result is
                // the same as the ratio of the smoothed averages.
                double smoothDivTemp = (smoothPlus * (n - 1) + uChanges[i]) / (smoothMinus * (n - 1) + dChanges[i]);

                double testTemp = 100 - (100 / (1 + smoothDivTemp));

                result[resultIndex++] = testTemp;

                smoothPlus = smoothPlusTemp;
                smoothMinus = smoothMinusTemp;
            }

            return result;
        }

        /// <summary>
        /// Method for schaff trend cycle using smoothing.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="macdShortPeriods">The MACD short periods count.</param>
        /// <param name="macdLongPeriods">The MACD long periods count.</param>
        /// <param name="firstStochPeriods">The 1st stochastic oscillator periods count.</param>
        /// <param name="firstStochKPeriods">The 1st stochastic oscillator K periods count.</param>
        /// <param name="firstStochDPeriods">The 1st stochastic oscillator D periods count.</param>
        /// <param name="secondStochPeriods">The 2nd stochastic oscillator periods count.</param>
        /// <param name="secondStochKPeriods">The 2nd stochastic oscillator K periods count.</param>
        /// <param name="secondStochDPeriods">The 2nd stochastic oscillator D periods count.</param>
        /// <param name="macdShortMA">The MACD short moving average type.</param>
        /// <param name="macdLongMA">The MACD long moving average type.</param>
        /// <param name="firstStochKMA">The stochastic oscillator K moving average type.</param>
        /// <param name="firstStochDMA">The stochastic oscillator D moving average type.</param>
        /// <param name="secondStochKMA">The stochastic oscillator K moving average type.</param>
        /// <param name="secondStochDMA">The stochastic oscillator D moving average type.</param>
        /// <returns>The schaff trend cycle values.</returns>
        public static double[] CalculateSchaffTrendCycle(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int macdShortPeriods,
            int macdLongPeriods,
            int firstStochPeriods,
            int firstStochKPeriods,
            int firstStochDPeriods,
            int secondStochPeriods,
            int secondStochKPeriods,
            int secondStochDPeriods,
            MovingAverageType macdShortMA,
            MovingAverageType macdLongMA,
            MovingAverageType firstStochKMA,
            MovingAverageType firstStochDMA,
            MovingAverageType secondStochKMA,
            MovingAverageType secondStochDMA)
        {
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length)
                return null;

            double[] macdResult, firstResult, resultValues, temp;

            // A fixed signal period of 3 is passed. Only the MACD line is used, and the temp
            // outputs are ignored.
            CalculateMACD(closeValues, macdShortPeriods, macdLongPeriods, 3, macdShortMA, macdLongMA, macdLongMA, out macdResult, out temp, out temp);
            if (macdResult == null)
                return null;

            // The series is passed as close, high and low alike, so the stochastic measures it
            // against its own range.
            CalculateStochasticOscillatorSmoothed(macdResult, macdResult, macdResult,
                                                  firstStochPeriods, firstStochKPeriods, firstStochDPeriods,
                                                  firstStochKMA, firstStochDMA, out temp, out firstResult);

            if (firstResult == null)
                return null;

            // The second pass applies the same stochastic to the first result.
            CalculateStochasticOscillatorSmoothed(firstResult, firstResult, firstResult,
                                                  secondStochPeriods, secondStochKPeriods, secondStochDPeriods,
                                                  secondStochKMA, secondStochDMA, out temp, out resultValues);

            return resultValues;
        }

        /// <summary>
        /// Method for schaff trend cycle with signal using smoothing.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="macdShortPeriods">The MACD short periods count.</param>
        /// <param name="macdLongPeriods">The MACD long periods count.</param>
        /// <param name="macdSignalPeriods">The MACD signal periods count.</param>
        /// <param name="firstStochPeriods">The 1st stochastic oscillator periods count.</param>
        /// <param name="firstStochKPeriods">The 1st stochastic oscillator K periods count.</param>
        /// <param name="firstStochDPeriods">The 1st stochastic oscillator D periods count.</param>
        /// <param name="secondStochPeriods">The 2nd stochastic oscillator periods count.</param>
        /// <param name="secondStochKPeriods">The 2nd stochastic oscillator K periods count.</param>
        /// <param name="secondStochDPeriods">The 2nd stochastic oscillator D periods count.</param>
        /// <param name="macdShortMA">The MACD short moving average type.</param>
        /// <param name="macdLongMA">The MACD long moving average type.</param>
        /// <param name="macdSignalMA">The MACD signal moving average type.</param>
        /// <param name="firstStochKMA">The stochastic oscillator K moving average type.</param>
        /// <param name="firstStochDMA">The stochastic oscillator D moving average type.</param>
        /// <param name="secondStochKMA">The stochastic oscillator K moving average type.</param>
        /// <param name="secondStochDMA">The stochastic oscillator D moving average type.</param>
        /// <returns>The schaff trend cycle signal values.</returns>
        public static double[] CalculateSchaffTrendCycleSignal(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int macdShortPeriods,
            int macdLongPeriods,
            int macdSignalPeriods,
            int firstStochPeriods,
            int firstStochKPeriods,
            int firstStochDPeriods,
            int secondStochPeriods,
            int secondStochKPeriods,
            int secondStochDPeriods,
            MovingAverageType macdShortMA,
            MovingAverageType macdLongMA,
            MovingAverageType macdSignalMA,
            MovingAverageType firstStochKMA,
            MovingAverageType firstStochDMA,
            MovingAverageType secondStochKMA,
            MovingAverageType secondStochDMA)
        {
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length)
                return null;

            double[] macdResult, firstResult, resultValues, temp;

            // This variant feeds the MACD signal line, not the MACD line, into the stochastics.
            CalculateMACD(closeValues, macdShortPeriods, macdLongPeriods, macdSignalPeriods, macdShortMA, macdLongMA, macdSignalMA, out temp, out macdResult, out _);
            if (macdResult == null)
                return null;

            CalculateStochasticOscillatorSmoothed(macdResult, macdResult, macdResult,
                                                  firstStochPeriods, firstStochKPeriods, firstStochDPeriods,
                                                  firstStochKMA, firstStochDMA, out temp, out firstResult);

            if (firstResult == null)
                return null;

            CalculateStochasticOscillatorSmoothed(firstResult, firstResult, firstResult,
                                                  secondStochPeriods, secondStochKPeriods, secondStochDPeriods,
                                                  secondStochKMA, secondStochDMA, out temp, out resultValues);

            return resultValues;
        }

        /// <summary>
        /// Method for simple moving average.
        /// </summary>
        /// <param name="values">Regular array containing the values of the y-axis in the provided OHLC data series or a moving average index.</param>
        /// <param name="n">The amount of periods to use in the moving average calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <returns>The calculated SMA values.</returns>
        public static double[] CalculateSimpleMovingAverage(double[] values, int n)
        {
            if (values == null || n < 1 || n > values.Length)
                return null;

            int count = values.Length;

            // One average per full window, count - n + 1 values. n equal to the length gives one.
            double[] result = new double[count - n + 1];
            int resIndex = 0;

            for (int i = n-1; i < count; i++)
            {
                double sum = 0;

                for (int j = 0; j < n; j++)
                    sum += values[i - j];

                // For example, 2, 4, 6 with n = 3 gives 4.
                result[resIndex++] = sum / n;
            }

            return result;
        }

        /// <summary>
        /// Method for calculating skewness indicator values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than one, but less than or equal to the amount of elements in the dataValues.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>Calculated values</returns>
        public static double[] CalculateSkewness(
            double[] dataValues,
            int n,
            MovingAverageType movingAverageType)
        {
            // Skewness needs n >= 2, because the divisor below uses n - 1.
            if (dataValues == null || n < 2 || n > dataValues.Length)
                return null;

            double[] maValues = CalculateTechnicalIndicator(dataValues, n, movingAverageType);

            if (maValues == null || n > maValues.Length)
                return null;

            // With MovingAverageType.None the deviation is over the moving-average values
            // themselves.
            double[] standardDeviationValues = CalculateStandardDeviation(maValues, n, MovingAverageType.None);
            double[] result = new double[standardDeviationValues.Length];

            for (int i = 0; i < standardDeviationValues.Length; i++)
            {
                double sum = 0;
                for (int j = 0; j < n; j++)
                    sum += maValues[i + j];
                double average = sum / n;
                double tempSum = 0;

                for (int j = 0; j < n; j++)
                    tempSum += (maValues[i + j] - average) * (maValues[i + j] - average) * (maValues[i + j] - average);

                // The third central moment sum divided by (n - 1) * sd^3. A zero deviation yields
                // 0.
                result[i] = standardDeviationValues[i] == 0 ? 0 : tempSum / ((n - 1) * standardDeviationValues[i] * standardDeviationValues[i] * standardDeviationValues[i]);
            }

            return result;
        }

        /// <summary>
        /// Method for calculating SQN trend.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than 0 and less than the amount of elements in dataValues</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>Calculated values</returns>
        public static double[] CalculateSQNTrend(double[] dataValues, int n, MovingAverageType movingAverageType)
        {
            if (dataValues == null || n > dataValues.Length || n < 1)
                return null;

            double[] result0 = new double[dataValues.Length - 1];

            for (int i = 0; i < result0.Length; i++)
                result0[i] = dataValues[i] == 0 ? 0 : (dataValues[i + 1] / dataValues[i] - 1);

            double[] result1 = CalculateTechnicalIndicator(result0, n, movingAverageType);
            double[] standardDeviationVals = CalculateStandardDeviation(result0, n, MovingAverageType.None);

            if (result1 == null || standardDeviationVals == null)
                return null;


            // The average and the deviation can differ in length. They are lined up at their ends.
            int ind = standardDeviationVals.Length - result1.Length;

            double[] finalValues = null;

            if (ind < 0)
            {
                finalValues = new double[standardDeviationVals.Length];
                for (int i = 0; i < standardDeviationVals.Length; i++)
                    finalValues[i] = standardDeviationVals[i] == 0 ? 0 : (result1[i - ind] / standardDeviationVals[i]) * Math.Sqrt(n);
            }
            else
            {
                finalValues = new double[result1.Length];
                for (int i = 0; i < result1.Length; i++)
                    finalValues[i] = standardDeviationVals[i + ind] == 0 ? 0 : (result1[i] / standardDeviationVals[i + ind]) * Math.Sqrt(n);
            }

            return finalValues;
        }

        /// <summary>
        /// Method for standard deviation.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>The STD values.</returns>
        public static double[] CalculateStandardDeviation(double[] dataValues, int n, MovingAverageType movingAverageType = MovingAverageType.None)
        {
            // An empty input is rejected explicitly, because a window over it would be
            // meaningless.
            if (dataValues == null || dataValues.Length == 0 || n > dataValues.Length)
                return null;

            // With MovingAverageType.None the deviation is over the raw data. Other types smooth
            // first and so shorten the series further.
            double[] maValues = CalculateTechnicalIndicator(dataValues, n, movingAverageType);

            if (maValues == null || n > maValues.Length)
                return null;

            // The deviation loses n - 1 more points than its input.
            double[] result = new double[maValues.Length - n + 1];

            for (int i = n - 1; i < maValues.Length; i++)
            {
                double[] temp = new double[n];

                for (int j = 0; j < n; j++)
                    temp[j] = maValues[i - j];

                int tempLength = temp.Length;

                double tempSum = 0;
                for (int j = 0; j < tempLength; j++)
                    tempSum += temp[j];
                double tempAvg = tempSum / tempLength;

                double tempSum2 = 0;
                for (int j = 0; j < tempLength; j++)
                    tempSum2 += (temp[j] - tempAvg) * (temp[j] - tempAvg);

                // Population standard deviation, dividing by n. For example, 1, 2, 3 gives
                // sqrt(2/3), about 0.816.
                result[i - (n - 1)] = Math.Sqrt(tempSum2 / tempLength);
            }

            return result;
        }

        /// <summary>
        /// Method for calculating standard error values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>The calculated standard error values.</returns>
        public static double[] CalculateStandardError(
            double[] dataValues,
            int n,
            MovingAverageType movingAverageType)
        {
            if (dataValues == null || n < 1 || n > dataValues.Length)
                return null;

            double[] sdValues = CalculateStandardDeviation(dataValues, n, movingAverageType);

            if (sdValues == null)
                return null;

            double[] result = new double[sdValues.Length];

            // Standard error is sd / sqrt(n). For example, an sd of 4 with n = 16 gives 1.
            for (int i = 0; i < result.Length; i++)
                result[i] = sdValues[i] / Math.Sqrt(n);

            return result;
        }

        /// <summary>
        /// Method for calculating standard error bands.
        /// </summary>
        /// <param name="dataValues">The input data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <param name="multiplier">The multiplier value.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <param name="maValues">After calling this method contains the MA values that were used in the calculation.</param>
        /// <param name="upperValues">After calling this method contains the upper band values that were calculated.</param>
        /// <param name="lowerValues">After calling this method contains the lower band values that were calculated.</param>
        public static void CalculateStandardErrorBands(
            double[] dataValues,
            int n,
            double multiplier,
            MovingAverageType movingAverageType,
            out double[] maValues,
            out double[] upperValues,
            out double[] lowerValues)
        {
            maValues = null;
            upperValues = null;
            lowerValues = null;

            if (dataValues == null || n > dataValues.Length)
                return;

            maValues = CalculateTechnicalIndicator(dataValues, n, movingAverageType);

            if (maValues == null || n > maValues.Length)
                return;

            // The error is computed on raw data, so it may be longer or shorter than the average.
            double[] seValues = CalculateStandardError(dataValues, n, MovingAverageType.None);

            if (seValues == null)
                return;

            // A positive value means the average is longer. It is trimmed at its head so both end
            // on the same bar.
            int ind = maValues.Length - seValues.Length;

            if (ind <= 0)
            {
                upperValues = new double[maValues.Length];
                lowerValues = new double[maValues.Length];

                for (int i = 0; i < maValues.Length; i++)
                {
                    // Here ind <= 0, so i - ind indexes forward into the error series.
                    upperValues[i] = maValues[i] + multiplier * seValues[i - ind];
                    lowerValues[i] = maValues[i] - multiplier * seValues[i - ind];
                }
            }
            else
            {
                double[] tempMA = new double[seValues.Length];
                Array.Copy(maValues, ind, tempMA, 0, seValues.Length);

                maValues = tempMA;

                upperValues = new double[seValues.Length];
                lowerValues = new double[seValues.Length];

                for (int i = 0; i < seValues.Length; i++)
                {
                    upperValues[i] = maValues[i] + multiplier * seValues[i];
                    lowerValues[i] = maValues[i] - multiplier * seValues[i];
                }
            }

        }

        /// <summary>
        /// Method for stochastic oscillator momentum index values.
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCount">The amount of periods to use in the ROC calculations. This parameter has to be less than or equal to the amount of elements in the closeValues, highValues and lowValues parameters.</param>
        /// <param name="firstSmoothPeriods">The amount of periods to use in the first moving average calculation. This value has to be larger than zero but less than the amount of elements in the closeValues, highValues and lowValues parameters.</param>
        /// <param name="doubleSmoothPeriods">The amount of periods to use in the second moving average calculation. This value has to be larger than zero but less than the amount of elements in the closeValues, highValues and lowValues parameters.</param>
        /// <param name="movingAveragePeriods">The amount of periods to use in the moving average calculation.</param>
        /// <param name="oscillatorMovingAverage">The type of moving average to use in the first and second moving average calculations.</param>
        /// <param name="maMovingAverage">The type of moving average to use in the moving average calculation.</param>
        /// <param name="smiValues">After calling this method contains the stochastic momentum index values.</param>
        /// <param name="maValues">After calling this method contains the stochastic momentum index moving average values.</param>
        public static void CalculateStochasticMomentumIndex(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int periodCount,
            int firstSmoothPeriods,
            int doubleSmoothPeriods,
            int movingAveragePeriods,
            MovingAverageType oscillatorMovingAverage,
            MovingAverageType maMovingAverage,
            out double[] smiValues,
            out double[] maValues)
        {
            smiValues = null;
            maValues = null;

            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || periodCount > closeValues.Length ||
                firstSmoothPeriods > closeValues.Length || doubleSmoothPeriods > closeValues.Length ||
                movingAveragePeriods > closeValues.Length)
                return;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            double[] tempNumerator = new double[closeValues.Length - periodCount + 1];
            double[] tempDenominator = new double[tempNumerator.Length];

            for (int i = 0; i < tempNumerator.Length; i++)
            {
                double maxValue = -1;
                double minValue = double.MaxValue;

                for (int j = 0; j < periodCount; j++)
                {
                    if (highValues[i + j + ind] > maxValue)
                        maxValue = highValues[i + j + ind];
                    if (lowValues[i + j + ind] < minValue)
                        minValue = lowValues[i + j + ind];
                }
                // The close's distance from the window midpoint. Dividing by the half range bounds
                // SMI to [-100, 100] before smoothing.
                tempNumerator[i] = closeValues[i + periodCount - 1] - (maxValue + minValue) / 2;
                tempDenominator[i] = (maxValue - minValue) / 2;

            }

            // Numerator and denominator are smoothed separately, twice, before the ratio.
            double[] firstSmoothNumerator = CalculateTechnicalIndicator(tempNumerator, firstSmoothPeriods, oscillatorMovingAverage);
            double[] firstSmoothDenominator = CalculateTechnicalIndicator(tempDenominator, firstSmoothPeriods, oscillatorMovingAverage);

            if (firstSmoothNumerator == null || firstSmoothDenominator == null)
                return;

            double[] doubleSmoothNumerator = CalculateTechnicalIndicator(firstSmoothNumerator, doubleSmoothPeriods, oscillatorMovingAverage);
            double[] doubleSmoothDenominator = CalculateTechnicalIndicator(firstSmoothDenominator, doubleSmoothPeriods, oscillatorMovingAverage);

            if (doubleSmoothNumerator == null || doubleSmoothDenominator == null)
                return;

            smiValues = new double[doubleSmoothNumerator.Length];

            // A zero smoothed range yields 0.
            for (int i = 0; i < smiValues.Length; i++)
                smiValues[i] = doubleSmoothDenominator[i] == 0 ? 0 : doubleSmoothNumerator[i] / doubleSmoothDenominator[i] * 100;

            maValues = CalculateTechnicalIndicator(smiValues, movingAveragePeriods, maMovingAverage);
            // If the moving average fails, the SMI is cleared too, so both outputs are set or both
            // are null.
            if (maValues == null)
                smiValues = null;
        }

        /// <summary>
        /// Method for stochastic oscillator values.
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="oscillatorPeriodCount">The amount of periods to use in the oscillator calculation.</param>
        /// <param name="movingAveragePeriodCount">The amount of periods to use in the moving average calculation.</param>
        /// <param name="oscillatorValues">After calling this method contains the stochastic oscillator values.</param>
        /// <param name="movingAverageValues">After calling this method contains the stochastic oscillator moving average values.</param>
        public static void CalculateStochasticOscillator(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int oscillatorPeriodCount,
            int movingAveragePeriodCount,
            out double[] oscillatorValues,
            out double[] movingAverageValues)
        {
            oscillatorValues = null;
            movingAverageValues = null;

            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || oscillatorPeriodCount > closeValues.Length ||
                movingAveragePeriodCount > closeValues.Length)
                return;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            int count = closeValues.Length - oscillatorPeriodCount + 1;

            oscillatorValues = new double[count];
            int resIndex = 0;

            for (int i = oscillatorPeriodCount - 1; i < closeValues.Length; i++)
            {
                double minLow = double.MaxValue;
                // The starting maximum of -1 assumes highs are not all below -1.
                double maxHigh = -1;

                for (int j = 0; j < oscillatorPeriodCount; j++)
                {
                    if (lowValues[i - j + ind] < minLow)
                        minLow = lowValues[i - j + ind];
                }

                for (int j = 0; j < oscillatorPeriodCount; j++)
                {
                    if (highValues[i - j + ind] > maxHigh)
                        maxHigh = highValues[i - j + ind];
                }

                // A flat window gives 0 instead of dividing by zero.
                if (maxHigh - minLow == 0)
                    oscillatorValues[resIndex++] = 0;
                else
                    oscillatorValues[resIndex++] = (closeValues[i] - minLow) / (maxHigh - minLow) * 100;
            }

            movingAverageValues = CalculateSimpleMovingAverage(oscillatorValues, movingAveragePeriodCount);
        }

        /// <summary>
        /// Method for calculating stochastic oscillator values with a smoothing.
        /// </summary>
        /// <param name="closeValues">The close (y) values of the given data series.</param>
        /// <param name="highValues">The high values of the given data series.</param>
        /// <param name="lowValues">The low values of the given data series.</param>
        /// <param name="oscillatorPeriodCount">The amount of periods to use in the oscillator calculation.</param>
        /// <param name="oscillatorSmoothPeriods">The amount of periods used in the calculation.</param>
        /// <param name="movingAveragePeriods">The amount of periods used in the calculation.</param>
        /// <param name="smoothingMovingAverage">The smoothing moving average type.</param>
        /// <param name="maMovingAverage">The type of moving average for moving average line.</param>
        /// <param name="oscillatorValues">After calling this method contains the oscillator values.</param>
        /// <param name="movingAverageValues">After calling this method contains the moving average values.</param>
        public static void CalculateStochasticOscillatorSmoothed(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int oscillatorPeriodCount,
            int oscillatorSmoothPeriods,
            int movingAveragePeriods,
            MovingAverageType smoothingMovingAverage,
            MovingAverageType maMovingAverage,
            out double[] oscillatorValues,
            out double[] movingAverageValues)
        {
            oscillatorValues = null;
            movingAverageValues = null;

            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || oscillatorPeriodCount > closeValues.Length ||
                oscillatorSmoothPeriods > closeValues.Length || movingAveragePeriods > closeValues.Length)
                return;

            double[] temp0 = null;
            double[] temp1 = null;

            // movingAveragePeriods is passed as the inner SMA period. Only the raw %K output is
            // used here.
            CalculateStochasticOscillator(closeValues, highValues, lowValues,
                                          oscillatorPeriodCount, movingAveragePeriods,
                                          out temp0, out temp1);

            if (temp0 == null)
                return;

            // %K is smoothed first, and then the line is averaged again.
            oscillatorValues = CalculateTechnicalIndicator(temp0, oscillatorSmoothPeriods, smoothingMovingAverage);
            if (oscillatorValues == null)
                return;

            movingAverageValues = CalculateTechnicalIndicator(oscillatorValues, movingAveragePeriods, maMovingAverage);
            if (movingAverageValues == null)
                oscillatorValues = null;
        }

        /// <summary>
        /// Method for stoller average range channels.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCountMA">A count of periods.</param>
        /// <param name="periodCountATR">A count of periods.</param>
        /// <param name="multiplier">The multiplier.</param>
        /// <param name="maType">The type of the ma.</param>
        /// <param name="maValues">After calling this method contains the moving average values.</param>
        /// <param name="upperValues">After calling this method contains the upper band values.</param>
        /// <param name="lowerValues">After calling this method contains the lower band values.</param>
        public static void CalculateStollerAverageRangeChannels(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int periodCountMA,
            int periodCountATR,
            double multiplier,
            MovingAverageType maType,
            out double[] maValues,
            out double[] upperValues,
            out double[] lowerValues)
        {
            maValues = null;
            upperValues = null;
            lowerValues = null;

            if (closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                periodCountMA > closeValues.Length ||
                periodCountATR > closeValues.Length)
                return;

            // The average and the ATR series are trimmed at their head to a common length so they
            // end on the same bar.
            maValues = CalculateTechnicalIndicator(closeValues, periodCountMA, maType);
            double[] atrValues = CalculateAverageTrueRange(closeValues, highValues, lowValues, periodCountATR);

            if (maValues != null && atrValues != null)
            {
                if (maValues.Length < atrValues.Length)
                {
                    double[] temp = new double[maValues.Length];
                    Array.Copy(atrValues, atrValues.Length - maValues.Length, temp, 0, temp.Length);
                    atrValues = temp;
                }
                else if (atrValues.Length < maValues.Length)
                {
                    double[] temp = new double[atrValues.Length];
                    Array.Copy(maValues, maValues.Length - atrValues.Length, temp, 0, temp.Length);
                    maValues = temp;
                }

                upperValues = new double[maValues.Length];
                lowerValues = new double[maValues.Length];

                for (int i = 0; i < maValues.Length; i++)
                {
                    upperValues[i] = maValues[i] + multiplier * atrValues[i];
                    lowerValues[i] = maValues[i] - multiplier * atrValues[i];
                }
            }
        }

        /// <summary>
        /// Method for super trend values
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="periodCount">A count of periods.</param>
        /// <param name="multiplier">The multiplier.</param>
        /// <returns>Calculated values</returns>
        public static double[] CalculateSuperTrend(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int periodCount,
            double multiplier)
        {
            // With no null checks, a null array throws instead of returning null.
            if (closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                periodCount > closeValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            double[] atrValues = CalculateAverageTrueRange(closeValues, highValues, lowValues, periodCount);
            if (atrValues == null)
                return null;

            // ATR value i ends at close index i + periodCount - 1.
            int ind1 = periodCount - 1;

            double[] basicUpper = new double[atrValues.Length];
            double[] basicLower = new double[atrValues.Length];

            for (int i = 0; i < atrValues.Length; i++)
            {
                // Basic bands are the bar midpoint plus and minus a multiple of the ATR.
                basicUpper[i] = (highValues[i + ind1 + ind] + lowValues[i + ind1 + ind]) / 2 + multiplier * atrValues[i];
                basicLower[i] = (highValues[i + ind1 + ind] + lowValues[i + ind1 + ind]) / 2 - multiplier * atrValues[i];
            }

            double[] finalUpper = new double[atrValues.Length];
            finalUpper[0] = basicUpper[0];
            double[] finalLower = new double[atrValues.Length];
            finalLower[0] = basicLower[0];

            for (int i = 1; i < atrValues.Length; i++)
            {
                // The final upper band only moves down. It resets when the basic band drops below
                // it or the previous close broke above it.
                if (basicUpper[i] < finalUpper[i - 1] || closeValues[i + ind1 - 1] > finalUpper[i - 1])
                    finalUpper[i] = basicUpper[i];
                else
                    finalUpper[i] = finalUpper[i - 1];

                // The final lower band only moves up, by the same rule mirrored.
                if (basicLower[i] > finalLower[i - 1] || closeValues[i + ind1 - 1] < finalLower[i - 1])
                    finalLower[i] = basicLower[i];
                else
                    finalLower[i] = finalLower[i - 1];
            }

            double[] supertrend = new double[atrValues.Length];
            // The trend starts on the upper band.
            supertrend[0] = finalUpper[0];

            for (int i = 1; i < atrValues.Length; i++)
            {
                // The line stays on the upper band while the close is below it and switches to the
                // lower band on a close above it. The lower band works the same way in reverse. A
                // close exactly on a band matches no branch and leaves 0.
                if (supertrend[i - 1] == finalUpper[i - 1] && closeValues[i + ind1] < finalUpper[i])
                    supertrend[i] = finalUpper[i];
                else if (supertrend[i - 1] == finalUpper[i - 1] && closeValues[i + ind1] > finalUpper[i])
                    supertrend[i] = finalLower[i];
                else if (supertrend[i - 1] == finalLower[i - 1] && closeValues[i + ind1] > finalLower[i])
                    supertrend[i] = finalLower[i];
                else if (supertrend[i - 1] == finalLower[i - 1] && closeValues[i + ind1] < finalLower[i])
                    supertrend[i] = finalUpper[i];
            }
            return supertrend;
        }

        /// <summary>
        /// Method for calculating swing index values.
        /// </summary>
        /// <param name="openValues">The open values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="limitMoveValue">The limit move value.</param>
        /// <returns>Returns the swing index values.</returns>
        public static double[] CalculateSwingIndex(
            double[] openValues,
            double[] highValues,
            double[] lowValues,
            double[] closeValues,
            double limitMoveValue)
        {

            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length ||
                highValues.Length != openValues.Length || limitMoveValue == 0)
                return null;

            // Offset that lines close[i] up with the tail of open, high and low.
            int ind = highValues.Length - closeValues.Length;

            // Each value compares a bar with the previous one, giving length - 1 values.
            double[] result = new double[closeValues.Length - 1];
            for (int i = 0; i < closeValues.Length - 1; i++)
            {
                // Swing numerator: the close change plus half this bar's body plus a quarter of
                // the previous bar's body.
                double tempNumerator = closeValues[i + 1] - closeValues[i] +
                                       0.5 * (closeValues[i + 1] - openValues[i + 1 + ind]) +
                                       0.25 * (closeValues[i] - openValues[i + ind]);
                double valueA = Math.Abs(highValues[i + 1 + ind] - closeValues[i]);
                double valueB = Math.Abs(lowValues[i + 1 + ind] - closeValues[i]);

                double valueC = highValues[i + 1 + ind] - lowValues[i + 1 + ind];

                double valueD = Math.Max(valueA, valueB);
                double valueE = 1;

                // R follows whichever of the three distances is largest. Ties are resolved in the
                // order A, B, then C.
                double valueR = Math.Max(valueD, valueC);

                if (valueR == valueA)
                    valueE = valueA - 0.5 * valueB +
                        0.25 * (closeValues[i] - openValues[i + ind]);
                else if (valueR == valueB)
                    valueE = valueB - 0.5 * valueA +
                        0.25 * (closeValues[i] - openValues[i + ind]);
                else
                    valueE = valueC + 0.25 * (closeValues[i] - openValues[i + ind]);

                // 50 * numerator / R * K / limit move, with K the larger of A and B. R = 0 yields
                // 0.
                result[i] = valueE == 0 ? 0 : 50 * tempNumerator / valueE * valueD / limitMoveValue;
            }

            return result;
        }

        /// <summary>
        /// Method for calculating the time series moving average.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than or equal to one but less than the amount of Y values in the data series.</param>
        /// <returns>The calculated time series moving average values.</returns>
        public static double[] CalculateTimeSeriesMovingAverage(
            double[] dataValues,
            int n)
        {
            if (dataValues == null || n < 1 || n > dataValues.Length)
                return null;

            double[] timeSeriesMovingAverage = new double[dataValues.Length - n + 1];
            double[] indexValues = new double[dataValues.Length];

            // Absolute bar indices are used as x, so the fit is evaluated on the window's own x
            // values.
            for (int i = 0; i < dataValues.Length; i++)
                indexValues[i] = i;

            bool success = true;

            for (int i = 0; i < dataValues.Length - n + 1; i++)
            {
                double[] values0 = new double[n];
                double[] values1 = new double[n];

                Array.Copy(indexValues, i, values0, 0, n);
                Array.Copy(dataValues, i, values1, 0, n);

                double[] linRegResult = MathRoutines.LinearRegression(values0, values1, values0);
                if (linRegResult == null)
                {
                    success = false;
                    break;
                }

                // The last fitted value is the regression value at the window's final bar.
                timeSeriesMovingAverage[i] = linRegResult[linRegResult.Length - 1];
            }

            if (success)
                return timeSeriesMovingAverage;
            else
                return null;
        }

        /// <summary>
        /// Method for trade volume index values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="minimumTickValue">The value of the smallest increment of change. You can use zero here but that will count ALL data points as an update.</param>
        /// <returns>The calculated values.</returns>
        public static double[] CalculateTradeVolumeIndex(
            double[] dataValues,
            double[] volumes,
            double minimumTickValue)
        {
            if (dataValues == null || dataValues.Length > volumes.Length)
                return null;

            // Offset that lines data[i] up with the tail of volume.
            int ind = volumes.Length - dataValues.Length;
            double[] result = new double[dataValues.Length - 1];
            bool up = true;

            for (int i = 0; i < result.Length; i++)
            {
                double difference = dataValues[i + 1] - dataValues[i];
                // Moves within plus or minus the tick size keep the previous direction. The first
                // change defaults to up.
                if (difference > minimumTickValue)
                    up = true;
                else if (difference < -minimumTickValue)
                    up = false;

                // The first value is the first change's volume, without a sign.
                if (i == 0)
                    result[i] = volumes[i + 1 + ind];
                else if (up)
                    result[i] = result[i - 1] + volumes[i + 1 + ind];
                else
                    result[i] = result[i - 1] - volumes[i + 1 + ind];
            }

            return result;
        }

        /// <summary>
        /// Method for triangular moving average.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the moving average calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <returns>The calculated TMA values.</returns>
        public static double[] CalculateTriangularMovingAverage(
            double[] dataValues,
            int n)
        {
            if (n > dataValues.Length)
                return null;

            // SMA of an SMA: each pass drops n - 1 points, so the result has length - 2(n - 1)
            // values.
            double[] sma = CalculateSimpleMovingAverage(dataValues, n);

            if (sma != null)
                return CalculateSimpleMovingAverage(sma, n);
            else
                return null;

        }

        /// <summary>
        /// This method calculates triple moving average values for the provided OHLC data series.
        /// </summary>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <param name="trixValues">After calling the method contains the calculated trix values.</param>
        /// <param name="signalValues">After calling the method contains the calculated signal values.</param>
        public static void CalculateTripleMovingAverage(
            double[] closeValues,
            int n,
            out double[] trixValues,
            out double[] signalValues)
        {
            // A triple EMA. Each pass needs more points than n and drops n - 1, and a null at any
            // stage passes through as null.
            double[] EMAclose = CalculateExponentialMovingAverage(CalculateExponentialMovingAverage(CalculateExponentialMovingAverage(closeValues, n), n), n);

            if (EMAclose == null)
                trixValues = null;
            else
            {
                trixValues = new double[EMAclose.Length - 1];

                for (int i = 1; i < EMAclose.Length; i++)
                    trixValues[i - 1] = EMAclose[i - 1] == 0 ? 0 : (EMAclose[i] - EMAclose[i - 1]) / EMAclose[i - 1];
            }

            // Fixed 9-period EMA signal. A null TRIX gives a null signal.
            signalValues = CalculateExponentialMovingAverage(trixValues, 9);
        }

        /// <summary>
        /// Method for true strength index.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="priceChangePeriods">The amount of periods to use in the price change calculation.</param>
        /// <param name="firstSmoothPeriods">The amount of periods to use in the first price change smoothing moving average calculation.</param>
        /// <param name="doubleSmoothPeriods">The amount of periods to use in the double smoothing moving average calculation.</param>
        /// <param name="signalPeriods">The amount of periods to use in the signal line calculation.</param>
        /// <param name="firstSmoothMA">The type of moving average to use in the first moving average calculations.</param>
        /// <param name="doubleSmoothMA">The type of moving average to use in the double smoothing moving average calculations.</param>
        /// <param name="signalMA">The type of moving average to use in the signal line calculation.</param>
        /// <param name="tsiValues">After calling this method contains the TSI values that were calculated.</param>
        /// <param name="signalValues">After calling this method contains the signal line values that were calculated.</param>
        public static void CalculateTrueStrengthIndex(
            double[] dataValues,
            int priceChangePeriods,
            int firstSmoothPeriods,
            int doubleSmoothPeriods,
            int signalPeriods,
            MovingAverageType firstSmoothMA,
            MovingAverageType doubleSmoothMA,
            MovingAverageType signalMA,
            out double[] tsiValues,
            out double[] signalValues)
        {
            tsiValues = null;
            signalValues = null;

            if (dataValues == null || priceChangePeriods > dataValues.Length ||
                firstSmoothPeriods > dataValues.Length || doubleSmoothPeriods > dataValues.Length ||
                signalPeriods > dataValues.Length)
                return;

            // The price change spans priceChangePeriods bars, giving length - that many values.
            double[] priceChanges = new double[dataValues.Length - priceChangePeriods];
            double[] priceChangesAbs = new double[dataValues.Length - priceChangePeriods];

            for (int i = 0; i < priceChanges.Length; i++)
            {
                priceChanges[i] = dataValues[i + priceChangePeriods] - dataValues[i];
                priceChangesAbs[i] = Math.Abs(priceChanges[i]);
            }

            // The signed and absolute changes are smoothed the same way so their ratio stays in
            // [-100, 100].
            double[] firstSmoothPriceDifference = CalculateTechnicalIndicator(priceChanges, firstSmoothPeriods, firstSmoothMA);
            double[] firstSmoothPriceDifferenceAbs = CalculateTechnicalIndicator(priceChangesAbs, firstSmoothPeriods, firstSmoothMA);

            if (firstSmoothPriceDifference == null || firstSmoothPriceDifferenceAbs == null)
                return;

            double[] doubleSmoothPriceDifference = CalculateTechnicalIndicator(firstSmoothPriceDifference, doubleSmoothPeriods, doubleSmoothMA);
            double[] doubleSmoothPriceDifferenceAbs = CalculateTechnicalIndicator(firstSmoothPriceDifferenceAbs, doubleSmoothPeriods, doubleSmoothMA);

            if (doubleSmoothPriceDifference == null || doubleSmoothPriceDifferenceAbs == null)
                return;

            tsiValues = new double[doubleSmoothPriceDifference.Length];

            for (int i = 0; i < tsiValues.Length; i++)
                tsiValues[i] = doubleSmoothPriceDifferenceAbs[i] == 0 ? 0 : doubleSmoothPriceDifference[i] / doubleSmoothPriceDifferenceAbs[i] * 100;

            signalValues = CalculateTechnicalIndicator(tsiValues, signalPeriods, signalMA);
            // If the signal fails, the TSI is cleared too.
            if (signalValues == null)
                tsiValues = null;
        }

        /// <summary>
        /// Method for twiggs money flow.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <returns>Calculated values.</returns>
        public static double[] CalculateTwiggsMoneyFlow(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            int n)
        {
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || highValues.Length != volumes.Length
                || n > closeValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high, low and volume.
            int ind = highValues.Length - closeValues.Length;

            double[] trueHigh = new double[closeValues.Length - 1];
            double[] trueLow = new double[closeValues.Length - 1];

            for (int i = 0; i < trueHigh.Length; i++)
            {
                // True high and low extend the bar to the previous close.
                trueHigh[i] = Math.Max(highValues[i + 1 + ind], closeValues[i]);
                trueLow[i] = Math.Min(lowValues[i + 1 + ind], closeValues[i]);
            }

            double[] accumulationOrDististribution = new double[trueHigh.Length];

            for (int i = 0; i < trueHigh.Length; i++)
                accumulationOrDististribution[i] = (trueHigh[i] - trueLow[i]) == 0 ? 0 : (closeValues[i + 1] - trueLow[i] - trueHigh[i] + closeValues[i + 1]) / (trueHigh[i] - trueLow[i]) * volumes[i + 1 + ind];

            double[] accumulationOrDististributionEMA = CalculateExponentialMovingAverage(accumulationOrDististribution, n);
            // The volume EMA covers the full volume array, so it is ind entries longer than the
            // A/D EMA. The offset below lines them up.
            double[] volumeEMA = CalculateExponentialMovingAverage(volumes, n);

            if (accumulationOrDististributionEMA == null || volumeEMA == null)
                return null;

            double[] twiggsMoneyFlow = new double[accumulationOrDististributionEMA.Length];
            for (int i = 0; i < twiggsMoneyFlow.Length; i++)
                twiggsMoneyFlow[i] = volumeEMA[i + ind] == 0 ? 0 : accumulationOrDististributionEMA[i] / volumeEMA[i + ind] * 100;

            return twiggsMoneyFlow;
        }

        /// <summary>
        /// Method for typical price.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <returns>The calculated typical price values.</returns>
        public static double[] CalculateTypicalPrice(
            double[] highValues,
            double[] lowValues,
            double[] closeValues)
        {
            if (highValues == null || highValues.Length != lowValues.Length ||
                closeValues.Length > highValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high and low.
            int correctionIndex = highValues.Length - closeValues.Length;
            double[] typicalPrice = new double[closeValues.Length];

            for (int i = 0; i < closeValues.Length; i++)
                typicalPrice[i] = (highValues[i + correctionIndex] + lowValues[i + correctionIndex] + closeValues[i]) / 3;

            return typicalPrice;
        }

        /// <summary>
        /// Method for ultimate oscillator technical indicator values.
        /// </summary>
        /// <param name="closeValues">The close values (y) of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="shortPeriods">The amount of periods to use in the short calculation.</param>
        /// <param name="midPeriods">The amount of periods to use in the medium calculation.</param>
        /// <param name="longPeriods">The amount of periods to use in the long calculation.</param>
        /// <returns>The calculated Ultimate oscillator values in an array return value.</returns>
        public static double[] CalculateUltimateOscillator(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int shortPeriods,
            int midPeriods,
            int longPeriods)
        {
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || shortPeriods > closeValues.Length ||
                midPeriods > closeValues.Length || longPeriods > closeValues.Length ||
                shortPeriods < 1)
                return null;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;

            double[] bp = new double[closeValues.Length - 1];
            double[] tr = new double[closeValues.Length - 1];

            for (int i = 0; i < bp.Length; i++)
            {
                // Buying pressure is the close minus the true low. The true range is the true high
                // minus the true low.
                bp[i] = closeValues[i + 1] - Math.Min(lowValues[i + 1 + ind], closeValues[i]);
                tr[i] = Math.Max(highValues[i + 1 + ind], closeValues[i]) - Math.Min(lowValues[i + 1 + ind], closeValues[i]);
            }

            double[] shortBp = new double[bp.Length - shortPeriods + 1];
            double[] midBp = new double[bp.Length - midPeriods + 1];
            double[] longBp = new double[bp.Length - longPeriods + 1];

            // One pass fills all three window sums; each starts once its window is full.
            for (int i = 0; i < bp.Length; i++)
            {
                if (i >= shortPeriods - 1)
                {
                    double tempBp = 0;
                    double tempTr = 0;

                    for (int j = 0; j < shortPeriods; j++)
                    {
                        tempBp += bp[i - j];
                        tempTr += tr[i - j];
                    }
                    shortBp[i - shortPeriods + 1] = tempTr == 0 ? 0 : tempBp / tempTr;
                }

                if (i >= midPeriods - 1)
                {
                    double tempBp = 0;
                    double tempTr = 0;

                    for (int j = 0; j < midPeriods; j++)
                    {
                        tempBp += bp[i - j];
                        tempTr += tr[i - j];
                    }
                    midBp[i - midPeriods + 1] = tempTr == 0 ? 0 : tempBp / tempTr;
                }

                if (i >= longPeriods - 1)
                {
                    double tempBp = 0;
                    double tempTr = 0;

                    for (int j = 0; j < longPeriods; j++)
                    {
                        tempBp += bp[i - j];
                        tempTr += tr[i - j];
                    }
                    longBp[i - longPeriods + 1] = tempTr == 0 ? 0 : tempBp / tempTr;
                }
            }

            // Weights 4:2:1 for the usual 7/14/28 periods: long/short for the short window and
            // mid/short for the mid window.
            double a = (double)longPeriods / (double)shortPeriods;
            double b = (double)midPeriods / (double)shortPeriods;

            int maxPeriods = Math.Max(Math.Max(shortPeriods, midPeriods), longPeriods);

            // One value per bar after the longest window. Each component is read at the same bar
            // by offsetting its index.
            double[] result = new double[closeValues.Length - maxPeriods];

            for (int i = 0; i < result.Length; i++)
                result[i] = 100 * (a * shortBp[i + maxPeriods - shortPeriods] + b * midBp[i + maxPeriods - midPeriods] + longBp[i + maxPeriods - longPeriods]) / (a + b + 1);

            return result;
        }

        /// <summary>
        /// Method for ultimate oscillator technical indicator smoothed values.
        /// </summary>
        /// <param name="closeValues">The close values (y) of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="shortPeriods">The amount of periods to use in the short calculation.</param>
        /// <param name="midPeriods">The amount of periods to use in the medium calculation.</param>
        /// <param name="longPeriods">The amount of periods to use in the long calculation.</param>
        /// <param name="movingAverageType">The moving average to use in the calculation.</param>
        /// <returns>The calculated Ultimate oscillator values in an array return value.</returns>
        public static double[] CalculateUltimateOscillatorSmoothed(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int shortPeriods,
            int midPeriods,
            int longPeriods,
            MovingAverageType movingAverageType)
        {
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || shortPeriods > closeValues.Length ||
                midPeriods > closeValues.Length || longPeriods > closeValues.Length ||
                shortPeriods < 1)
                return null;

            int ind = highValues.Length - closeValues.Length;

            double[] bp = new double[closeValues.Length - 1];
            double[] tr = new double[closeValues.Length - 1];

            for (int i = 0; i < bp.Length; i++)
            {
                bp[i] = closeValues[i + 1] - Math.Min(lowValues[i + 1 + ind], closeValues[i]);
                tr[i] = Math.Max(highValues[i + 1 + ind], closeValues[i]) - Math.Min(lowValues[i + 1 + ind], closeValues[i]);
            }

            double[] shortBp = CalculateTechnicalIndicator(bp, shortPeriods, movingAverageType);
            double[] midBp = CalculateTechnicalIndicator(bp, midPeriods, movingAverageType);
            double[] longBp = CalculateTechnicalIndicator(bp, longPeriods, movingAverageType);

            double[] shortTr = CalculateTechnicalIndicator(tr, shortPeriods, movingAverageType);
            double[] midTr = CalculateTechnicalIndicator(tr, midPeriods, movingAverageType);
            double[] longTr = CalculateTechnicalIndicator(tr, longPeriods, movingAverageType);

            if (shortBp == null || midBp == null || longBp == null ||
                shortTr == null || midTr == null || longTr == null)
                return null;

            // count is the longest of the three series, so each shorter one is only filled once i
            // reaches its own start.
            int count = Math.Max(Math.Max(shortBp.Length, midBp.Length), longBp.Length);

            double[] shortBpPerTr = new double[shortBp.Length];
            double[] midBpPerTr = new double[midBp.Length];
            double[] longBpPerTr = new double[longBp.Length];

            for (int i = 0; i < count; i++)
            {
                if (i >= count - shortBp.Length)
                {
                    if (shortTr[i - count + shortBp.Length] == 0)
                        shortBpPerTr[i - count + shortBp.Length] = 0;
                    else
                        shortBpPerTr[i - count + shortBp.Length] = shortBp[i - count + shortBp.Length] / shortTr[i - count + shortBp.Length];
                }
                if (i >= count - midBp.Length)
                {
                    if (midTr[i - count + midBp.Length] == 0)
                        midBpPerTr[i - count + midBp.Length] = 0;
                    else
                        midBpPerTr[i - count + midBp.Length] = midBp[i - count + midBp.Length] / midTr[i - count + midBp.Length];
                }
                if (i >= count - longBp.Length)
                {
                    if (longTr[i - count + longBp.Length] == 0)
                        longBpPerTr[i - count + longBp.Length] = 0;
                    else
                        longBpPerTr[i - count + longBp.Length] = longBp[i - count + longBp.Length] / longTr[i - count + longBp.Length];
                }
            }

            double a = (double)longPeriods / (double)shortPeriods;
            double b = (double)midPeriods / (double)shortPeriods;
            // Despite its name, maxPeriods is the shortest series length. The results line up at
            // their ends.
            int maxPeriods = Math.Min(Math.Min(shortBp.Length, midBp.Length), longBp.Length);

            double[] result = new double[maxPeriods];
            for (int i = 0; i < result.Length; i++)
                result[i] = 100 * (a * shortBpPerTr[i + shortBpPerTr.Length - maxPeriods] +
                    b * midBpPerTr[i + midBpPerTr.Length - maxPeriods]
                    + longBpPerTr[i + longBpPerTr.Length - maxPeriods]) /
                    (a + b + 1);

            return result;
        }

        /// <summary>
        /// Method for variable moving average.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the Chande Momentum Oscillator calculation.</param>
        /// <returns>The VMA values.</returns>
        public static double[] CalculateVariableMovingAverage(
            double[] dataValues,
            int n)
        {
            if (dataValues == null || n < 1 || n > dataValues.Length)
                return null;

            double[] result = new double[dataValues.Length - n + 1];

            // CMO over the same n. It has the same length as result, so cmo[i] matches result[i].
            double[] cmo = CalculateChandeMomentumOscillator(dataValues, n);
            double coefficient = 2 / (double)(n + 1);

            for (int i = 0; i < result.Length; i++)
            {
                // Seeded with the last value of the first window.
                if (i == 0)
                    result[i] = dataValues[i + n - 1];
                else
                    result[i] = coefficient * Math.Abs(cmo[i] / 100) * dataValues[i + n - 1] +
                                (1 - coefficient * Math.Abs(cmo[i] / 100)) * result[i - 1];
            }

            return result;
        }

        /// <summary>
        /// Method for vertical horizontal filter.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This parameter has to be less than or equal to the amount of elements in the dataValues parameter.</param>
        /// <returns>Calculated values.</returns>
        public static double[] CalculateVerticalHorizontalFilter(double[] dataValues, int n)
        {
            if (dataValues == null || n > dataValues.Length)
                return null;

            // Each window needs one earlier value for its first difference, giving length - n
            // values.
            double[] result = new double[dataValues.Length - n];

            for (int i = 1; i <= result.Length; i++)
            {
                // The starting maximum of 0 assumes the data are not all negative.
                double maxSum = 0;
                double minSum = double.MaxValue;
                double sum = 0;

                for (int j = 0; j < n; j++)
                {
                    if (dataValues[i + j] > maxSum)
                        maxSum = dataValues[i + j];
                    if (dataValues[i + j] < minSum)
                        minSum = dataValues[i + j];
                    sum += Math.Abs(dataValues[i + j] - dataValues[i + j - 1]);
                }

                // Range over the sum of absolute steps. A straight line gives 1, and choppy data
                // gives less.
                result[i - 1] = sum == 0 ? 0 : (maxSum - minSum) / sum;
            }

            return result;
        }

        /// <summary>
        /// Method for VIDYA values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the VIDYA calculation. This parameter has to be between 1 and the amount of elements in the dataValues parameter.</param>
        /// <param name="periodCountStDevShort">The amount of periods to use in first standard deviation calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <param name="periodCountStDevLong">The amount of periods to use in second standard deviation calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <returns>The VIDYA values.</returns>
        public static double[] CalculateVIDYA(double[] dataValues, int n, int periodCountStDevShort, int periodCountStDevLong)
        {
            if (dataValues == null || n < 1 || n > dataValues.Length ||
                periodCountStDevShort > dataValues.Length || periodCountStDevLong > dataValues.Length)
                return null;

            double[] tempResult0 = CalculateStandardDeviation(dataValues, periodCountStDevShort, MovingAverageType.None);
            double[] tempResult1 = CalculateStandardDeviation(dataValues, periodCountStDevLong, MovingAverageType.None);
            // Difference between the two deviation series' lengths, used to line them up at their
            // ends.
            int ind = periodCountStDevLong - periodCountStDevShort;

            double[] tempResult = null;

            if (periodCountStDevShort > periodCountStDevLong)
                tempResult = new double[dataValues.Length - periodCountStDevShort + 1];
            else
                tempResult = new double[dataValues.Length - periodCountStDevLong + 1];

            if (periodCountStDevShort > periodCountStDevLong)
                for (int i = 0; i < tempResult.Length; i++)
                    if (tempResult1[i - ind] == 0)
                        tempResult[i] = 1;
                    else
                        tempResult[i] = tempResult0[i] / tempResult1[i - ind];
            else
                for (int i = 0; i < tempResult.Length; i++)
                    if (tempResult1[i] == 0)
                        tempResult[i] = 1;
                    else
                        tempResult[i] = tempResult0[i + ind] / tempResult1[i];

            // Base EMA factor 2 / (n + 1), scaled each bar by the ratio of short to long
            // volatility.
            double alpha = 2 / (double)(n + 1);
            // The output covers bars where both the n window and the ratio exist. Both are read at
            // their ends.
            double[] finalResult = new double[Math.Min(dataValues.Length - n + 1, tempResult.Length)];
            ind = dataValues.Length - finalResult.Length;
            int ind2 = tempResult.Length - finalResult.Length;

            for (int i = 0; i < finalResult.Length; i++)
            {
                if (i == 0)
                    finalResult[i] = dataValues[i + ind];
                else
                    finalResult[i] = alpha * tempResult[i + ind2] * dataValues[i + ind] + (1 - alpha * tempResult[i + ind2]) * finalResult[i - 1];
            }

            return finalResult;
        }

        /// <summary>
        /// Method for a volume oscillator technical indicator values.
        /// </summary>
        /// <param name="volumes">The volumes of a given OHLC data series.</param>
        /// <param name="shortPeriodCount">Short period count.</param>
        /// <param name="longPeriodCount">Long period count.</param>
        /// <param name="signalPeriodCount">Signal period count.</param>
        /// <param name="calculateAsPercentage">Flag to indicate whether calculations should be in percentage format.</param>
        /// <param name="maType">Type of the moving average to use in calculation.</param>
        /// <param name="maTypeSignal">Type of the moving average to use in calculation for signal value.</param>
        /// <param name="voValues">After calling this method contains the volume oscillator values.</param>
        /// <param name="signalValues">After calling this method contains the signal values.</param>
        /// <param name="histogramValues">After calling this method contains the histogram values.</param>
        public static bool CalculateVolumeOscillator(
            double[] volumes,
            int shortPeriodCount,
            int longPeriodCount,
            int signalPeriodCount,
            bool calculateAsPercentage,
            MovingAverageType maType,
            MovingAverageType maTypeSignal,
            out double[] voValues,
            out double[] signalValues,
            out double[] histogramValues)
        {
            voValues = null;
            signalValues = null;
            histogramValues = null;

            if (volumes == null || shortPeriodCount > volumes.Length || longPeriodCount > volumes.Length
                || signalPeriodCount > volumes.Length)
                return false;

            // The full volume array goes along, so a volume-weighted average of volume weights
            // each value by itself.
            double[] shortMAValues = CalculateTechnicalIndicator(volumes, shortPeriodCount, maType, volumes);
            double[] longMAValues = CalculateTechnicalIndicator(volumes, longPeriodCount, maType, volumes);

            if (shortMAValues == null || longMAValues == null)
                return false;

            // The two averages are lined up at their last bar.
            voValues = new double[Math.Min(shortMAValues.Length, longMAValues.Length)];
            int ind = Math.Abs(shortMAValues.Length - longMAValues.Length);

            for (int i = 0; i < voValues.Length; i++)
            {
                if (calculateAsPercentage)
                {
                    // When the short period is the smaller one, its average is the longer series
                    // and is offset by ind.
                    if (shortPeriodCount < longPeriodCount)
                        voValues[i] = longMAValues[i] == 0 ? 0 : (shortMAValues[i + ind] - longMAValues[i]) / longMAValues[i] * 100;
                    else
                        voValues[i] = longMAValues[i + ind] == 0 ? 0 : (shortMAValues[i] - longMAValues[i + ind]) / longMAValues[i + ind] * 100;
                }
                else
                {
                    if (shortPeriodCount < longPeriodCount)
                        voValues[i] = shortMAValues[i + ind] - longMAValues[i];
                    else
                        voValues[i] = shortMAValues[i] - longMAValues[i + ind];
                }
            }

            signalValues = CalculateTechnicalIndicator(voValues, signalPeriodCount, maTypeSignal, volumes);

            if (signalValues == null)
            {
                // If the signal fails, the oscillator is cleared too and the method reports false.
                voValues = null;
                return false;
            }

            histogramValues = new double[signalValues.Length];
            for (int i = 0; i < histogramValues.Length; i++)
                histogramValues[i] = voValues[i + voValues.Length - signalValues.Length] - signalValues[i];

            return true;
        }

        /// <summary>
        /// Method for calculating volume rate of change values.
        /// </summary>
        /// <param name="volumes">The volumes of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <returns>The volume rate of change values.</returns>
        public static double[] CalculateVolumeRateOfChange(double[] volumes, int n)
        {
            // Same formula as the price rate of change, applied to volumes.
            return CalculateRateOfChange(volumes, n);
        }

        /// <summary>
        /// Method for volume weighted moving average.
        /// </summary>
        /// <param name="values">Regular array containing the values of the y-axis in the provided OHLC data series or a moving average index.</param>
        /// <param name="volumes">The volumes of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the moving average calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <returns>The calculated VWMA values.</returns>
        public static double[] CalculateVolumeWeightedMovingAverage(
            double[] values,
            double[] volumes,
            int n)
        {
            // n larger than values.Length is not rejected here.
            if (values == null || values.Length > volumes.Length || n < 1)
                return null;

            // Offset that lines values[i] up with the tail of volume.
            int correctionIndex = volumes.Length - values.Length;
            double[] result = new double[values.Length - n + 1];

            for (int i = n - 1; i < values.Length; i++)
            {
                double multWithVolume = 0;
                double volumeSum = 0;
                for (int j = 0; j < n; j++)
                {
                    multWithVolume += values[i - j] * volumes[i - j + correctionIndex];
                    volumeSum += volumes[i - j + correctionIndex];
                }

                // Zero total volume in the window yields 0.
                result[i - n + 1] = volumeSum == 0 ? 0 : multWithVolume / volumeSum;
            }

            return result;
        }

        /// <summary>
        /// Method for weighted close.
        /// </summary>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <returns>The weighted close values.</returns>
        public static double[] CalculateWeightedClose(double[] highValues, double[] lowValues, double[] closeValues)
        {
            if (closeValues == null || closeValues.Length > lowValues.Length ||
                highValues.Length != lowValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high and low.
            int correctionIndex = highValues.Length - closeValues.Length;
            double[] result = new double[closeValues.Length];

            for (int i = 0; i < closeValues.Length; i++)
                result[i] = (highValues[i + correctionIndex] + lowValues[i + correctionIndex] + closeValues[i] * 2) / 4;

            return result;
        }

        /// <summary>
        /// Method for weighted moving average.
        /// </summary>
        /// <param name="values">Regular array containing the values of the y-axis in the provided OHLC data series or a moving average index.</param>
        /// <param name="n">The amount of periods to use in the moving average calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <returns>The calculated WMA values.</returns>
        public static double[] CalculateWeightedMovingAverage(double[] values, int n)
        {
            if (values == null || n < 1 || n > values.Length)
                return null;

            int count = values.Length;

            double[] result = new double[count - n + 1];
            int resIndex = 0;

            for (int i = n - 1; i < count; i++)
            {
                double sum0 = 0;
                double sum1 = 0;
                // Linear weights n down to 1, newest first. The total weight is n(n + 1)/2, so
                // sum1 is never zero for n >= 1.
                double weight = n;

                for (int j = 0; j < n; j++)
                {
                    sum0 += weight * values[i - j];
                    sum1 += weight;
                    weight--;
                }

                result[resIndex++] = sum1 == 0 ? 0 : (double)sum0 / sum1;
            }

            return result;
        }

        /// <summary>
        /// Method for Welles Wilder smoothing values.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. </param>
        /// <returns>Calculated values</returns>
        public static double[] CalculateWellesWilderSmoothing(double[] dataValues, int n)
        {
            if (dataValues == null || n < 1 || n > dataValues.Length)
                return null;

            double[] result = new double[dataValues.Length - n + 1];

            for (int i = 0; i < result.Length; i++)
            {
                if (i == 0)
                {
                    double sum = 0;
                    for (int j = 0; j < n; j++)
                        sum += dataValues[i + j];

                    result[i] = sum / n;
                }
                else
                    result[i] = result[i - 1] + ((dataValues[i + n - 1] - result[i - 1]) / n);
            }

            return result;
        }

        /// <summary>
        /// Method for williams accumulation/distribution values.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="useVolume">If set to flag if the volume value should be used in the calculation.</param>
        /// <returns>The William A/D values.</returns>
        public static double[] CalculateWilliamsAccumulationDistribution(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            bool useVolume)
        {
            if (closeValues == null || closeValues.Length > highValues.Length || highValues.Length != lowValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            double[] tempResult0 = new double[closeValues.Length - 1];

            for (int i = 0; i < tempResult0.Length; i++)
            {
                // On an up close the change is measured from the true low, on a down close from
                // the true high. An unchanged close adds 0.
                if (closeValues[i + 1] > closeValues[i])
                    tempResult0[i] = closeValues[i + 1] - Math.Min(lowValues[i + 1 + ind], closeValues[i]);
                else if (closeValues[i + 1] < closeValues[i])
                    tempResult0[i] = closeValues[i + 1] - Math.Max(highValues[i + 1 + ind], closeValues[i]);
                else
                    tempResult0[i] = 0;
            }

            double[] tempResult1 = new double[tempResult0.Length];

            if (useVolume)
            {
                // Volumes are checked only when they are used, so null volumes are allowed with
                // useVolume false.
                if (volumes == null || closeValues.Length > volumes.Length || highValues.Length != volumes.Length)
                    return null;

                for (int i = 0; i < tempResult1.Length; i++)
                    tempResult1[i] = tempResult0[i] * volumes[i + 1 + ind];
            }
            else
                tempResult1 = tempResult0;

            double[] result = new double[tempResult1.Length];

            // Running sum of the per-bar values.
            for (int i = 0; i < result.Length; i++)
            {
                if (i == 0)
                    result[i] = tempResult1[i];
                else
                    result[i] = tempResult1[i] + result[i - 1];
            }

            return result;
        }

        /// <summary>
        /// Method for calculating the williams percent range values.
        /// </summary>
        /// <param name="closeValues">The close values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="n">The MAX period to use in the calculation.</param>
        /// <returns>Williams percent range values</returns>
        public static double[] CalculateWilliamsPercentRangeValues(
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            int n)
        {
            // Unlike most windows here, n must be strictly less than the close count.
            if (closeValues == null || closeValues.Length > highValues.Length ||
                highValues.Length != lowValues.Length || n < 1 ||
                n >= closeValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of high and low.
            int ind = highValues.Length - closeValues.Length;
            double[] result = new double[closeValues.Length - n + 1];

            for (int i = n - 1; i < closeValues.Length; i++)
            {
                double maxValue = double.MinValue;
                double minValue = double.MaxValue;

                for (int j = 0; j < n; j++)
                {
                    if (highValues[j + i - (n - 1) + ind] >= maxValue)
                        maxValue = highValues[j + i - (n - 1) + ind];
                    if (lowValues[j + i - (n - 1) + ind] <= minValue)
                        minValue = lowValues[j + i - (n - 1) + ind];
                }

                if (maxValue - minValue == 0)
                    result[i - (n - 1)] = 0;
                else
                    result[i - (n - 1)] = ((maxValue - closeValues[i]) / (maxValue - minValue) * -100);
            }

            return result;
        }

        /// <summary>
        /// Method for williams variable accumulation/distribution values.
        /// </summary>
        /// <param name="openValues">The open values of a given OHLC data series.</param>
        /// <param name="closeValues">The close (y) values of a given OHLC data series.</param>
        /// <param name="highValues">The high values of a given OHLC data series.</param>
        /// <param name="lowValues">The low values of a given OHLC data series.</param>
        /// <param name="volumes">The volume values of a given OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>The William Variable A/D values.</returns>
        public static double[] CalculateWilliamsVariableAccumulationDistribution(
            double[] openValues,
            double[] closeValues,
            double[] highValues,
            double[] lowValues,
            double[] volumes,
            int n,
            MovingAverageType movingAverageType)
        {
            if (closeValues == null || closeValues.Length > openValues.Length ||
                openValues.Length != highValues.Length || openValues.Length != lowValues.Length ||
                openValues.Length != volumes.Length || n > openValues.Length)
                return null;

            // Offset that lines close[i] up with the tail of open, high, low and volume.
            int ind = openValues.Length - closeValues.Length;
            double[] result0 = new double[closeValues.Length];

            for (int i = 0; i < result0.Length; i++)
            {

                // A bar with no range contributes 0.
                if (highValues[i + ind] - lowValues[i + ind] == 0)
                    result0[i] = 0;
                else
                    result0[i] = volumes[i + ind] * (closeValues[i] - openValues[i + ind])
                        / (highValues[i + ind] - lowValues[i + ind]);
            }

            return CalculateTechnicalIndicator(result0, n, movingAverageType);
        }

        /// <summary>
        /// Method for z-value technical indicator.
        /// </summary>
        /// <param name="dataValues">Regular array containing the values of the y-axis in the provided OHLC data series.</param>
        /// <param name="n">The amount of periods to use in the calculation. This value has to be larger than zero but less than the amount of Y values in the data series.</param>
        /// <param name="movingAverageType">The type of moving average to use in the calculation.</param>
        /// <returns>Z-values of the indicator.</returns>
        public static double[] CalculateZValue(double[] dataValues, int n, MovingAverageType movingAverageType)
        {
            if (dataValues == null || n < 1 || n > dataValues.Length)
                return null;

            // Standardised against the smoothed series, not the raw data.
            double[] maValues = CalculateTechnicalIndicator(dataValues, n, movingAverageType);

            if (maValues == null || n > maValues.Length)
                return null;

            double[] STDValues = CalculateStandardDeviation(maValues, n, MovingAverageType.None);

            if (STDValues == null || n > STDValues.Length)
                return null;

            double[] zValues = new double[STDValues.Length];
            // The deviation series is shorter by n - 1. The value at the window's last element is
            // compared with the window mean.
            int ind = maValues.Length - STDValues.Length;

            for (int i = 0; i < STDValues.Length; i++)
            {
                double sum = 0;
                for (int j = 0; j < n; j++)
                    sum += maValues[i + j];
                double average = sum / n;

                // (x - mean) / sd. A zero deviation yields 0.
                zValues[i] = STDValues[i] == 0 ? 0 : (maValues[i + ind] - average) / STDValues[i];
            }

            return zValues;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Dispatches to the chosen moving average. None returns the input array itself, not a
        /// copy.
        /// </summary>
        internal static double[] CalculateTechnicalIndicator(double[] values, int n, MovingAverageType movingAverageType, double[] volumes = null)
        {
            double[] resultValues = null;
            switch (movingAverageType)
            {
                case MovingAverageType.ExponentialMovingAverage:
                    resultValues = CalculateExponentialMovingAverage(values, n);
                    break;
                case MovingAverageType.None:
                    resultValues = values;
                    break;
                case MovingAverageType.SimpleMovingAverage:
                    resultValues = CalculateSimpleMovingAverage(values, n);
                    break;
                case MovingAverageType.TimeSeriesMovingAverage:
                    resultValues = CalculateTimeSeriesMovingAverage(values, n);
                    break;
                case MovingAverageType.TriangularMovingAverage:
                    resultValues = CalculateTriangularMovingAverage(values, n);
                    break;
                case MovingAverageType.VariableMovingAverage:
                    resultValues = CalculateVariableMovingAverage(values, n);
                    break;
                case MovingAverageType.VIDYA:
                    // VIDYA uses fixed deviation periods of 5 and 20 whatever n is.
                    resultValues = CalculateVIDYA(values, n, 5, 20);
                    break;
                case MovingAverageType.VolumeWeightedMovingAverage:
                    // When no volumes are passed, volumes come from the shared analysis data.
                    double[] tempVolumes = volumes == null ? OhlcDataRoutines.GetVolumeValuesFromOhlcData(Definitions.cachedData) : volumes;

                    // Volumes shorter than the values cannot be aligned, so the result is null.
                    // Longer volumes are trimmed to their tail.
                    if (tempVolumes.Length < values.Length)
                        resultValues = null;
                    else if (tempVolumes.Length > values.Length)
                    {
                        double[] correctedVolumes = new double[values.Length];
                        for (int i = 0; i < correctedVolumes.Length; i++)
                            correctedVolumes[i] = tempVolumes[i + tempVolumes.Length - values.Length];
                        resultValues = CalculateVolumeWeightedMovingAverage(values, correctedVolumes, n);
                    }
                    else
                        resultValues = CalculateVolumeWeightedMovingAverage(values, tempVolumes, n);
                    break;
                case MovingAverageType.WeightedMovingAverage:
                    resultValues = CalculateWeightedMovingAverage(values, n);
                    break;
                case MovingAverageType.WellesWilderSmoothing:
                    resultValues = CalculateWellesWilderSmoothing(values, n);
                    break;
            }
            return resultValues;
        }

        /// <summary>
        /// Trial division by numbers of the form 6k plus or minus 1, after 2 and 3, up to sqrt(n).
        /// </summary>
        private static bool isPrimeNumber(int n)
        {
            if (n == 2 || n == 3)
                return true;

            // Catches every multiple of 2 or 3 above 3. Values below 2 are never passed by the
            // callers here.
            if (n % 2 == 0 || n % 3 == 0)
                return false;

            for (int i = 5; i * i <= n; i = i + 6)
                if (n % i == 0 || n % (i + 2) == 0)
                    return false;

            return true;
        }
        #endregion
    }
}
