/*
 * Recomputes technical indicators from the chart's loaded OHLC bars and pushes each result into
 * the indicator's own chart series, all inside one LightningChart BeginUpdate/EndUpdate batch. The
 * caller passes a list of indicators and IndicatorUpdateFlags. The Data flag runs a chain of type
 * tests: each branch pulls the price or volume columns it needs through OhlcDataRoutines, calls
 * the indicator's own calculation, and hands the result to the indicator's setter together with
 * the chart's x-coordinates held in the dataValues field. The Appearance flag re-applies text
 * rendering depth to indicators that support it. State shared with the rest of the partial class
 * includes loadedData, dataValues, tempLoaded, historicalBars, historicalValues, hasUnlistedBars,
 * PriceChartType and showVolume. When a calculation returns null or a period guard fails, most
 * branches call the setter with nulls.
 */
namespace ElvaRo.WPF.Trader
{
    using System.Collections.Generic;

    using ElvaRo.WPF.Trader.Routines;
    using ElvaRo.WPF.Trader.TechnicalIndicators;

    public sealed partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Receives the indicators to refresh and flags that choose which passes run. With both
        /// Data and Appearance set, every calculation finishes before any text rendering option is
        /// touched. Null entries are skipped in both passes. The method returns nothing: results
        /// reach the chart only through each indicator's own setter, which receives this.dataValues
        /// as the first array and the computed arrays after it. A new indicator type therefore
        /// needs its own branch below that follows the same call shape.
        /// </summary>
        internal void AddIndicatorsAndCommitChanges(List<Indicator> indicators, IndicatorUpdateFlags updateFlags)
        {
            // Opens a LightningChart update batch so the many series edits below are applied
            // together. The matching EndUpdate is the last statement of the method, so any early
            // return added between the two must also close the batch.
            this.LightningChart1.BeginUpdate();

            // Set on every call, regardless of the flags and of whether bars are loaded, so even
            // an Appearance-only refresh turns it on.
            this.showVolume = true;
            // Data pass. HasFlag tests a single bit, so a caller that combines Data with
            // Appearance gets both passes, and a flags value without this bit skips all
            // calculation.
            if (updateFlags.HasFlag(IndicatorUpdateFlags.Data))
            {
                // Calculation runs only when tempLoaded is non-null. Otherwise the Data pass does
                // nothing for any indicator, not even assign OwnerChart, and control falls through
                // to the Appearance check.
                if (this.tempLoaded != null)
                {

                    // This local shadows the dataValues field. Inside the loop an unqualified
                    // dataValues is the OhlcData array of loaded bars handed to OhlcDataRoutines,
                    // while this.dataValues is the double array of x-coordinates given to the
                    // setters. A new branch must use the right one in each place.
                    var dataValues = this.loadedData;
                    // Closes are extracted once and shared by every branch below, including the
                    // rising-bar tests in the two volume branches. Open, high, low and volume
                    // columns are extracted inside each branch that needs them, so a list with
                    // several indicators repeats those extractions once per indicator.
                    double[] closeValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(dataValues);
                    // Indicators are handled strictly in list order. Each branch reads only the
                    // shared close array, freshly extracted columns and its own indicator, so one
                    // indicator's null result does not change what the next one receives.
                    foreach (var i in indicators)
                    {
                        // Null entries skip the overlay chain. The later SegmentIndicator test
                        // sits outside this check, but an is test on null is false, so nulls reach
                        // neither chain.
                        if (i != null)
                        {
                            // Assigned before any calculation or setter call on the indicator, so
                            // both already see this chart as the owner. Every non-null entry
                            // passes through here, so segment indicators get their owner from this
                            // line too.
                            i.OwnerChart = this;
                            // First of a chain of type tests in which only the first matching
                            // branch runs. A type that derives from another listed type must
                            // therefore be tested before its base, as the weighted moving average
                            // is tested inside the moving average branch. An indicator that
                            // matches none of these branches is left untouched here and may still
                            // match the segment chain.
                            if (i is BollingerBand)
                            {
                                // The three outputs start as null because the calculation may be
                                // skipped by the guard; the mean test below then reads null and
                                // takes the clearing path.
                                double[] bMean = null;
                                double[] bTop = null;
                                double[] bBottom = null;
                                // Highs and lows are extracted for the calculation, but the guard
                                // below checks only the close count.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // The cast gives access to PeriodCount, NumberOfStandardDeviations
                                // and the internal calculate and set methods used below.
                                BollingerBand bollinger = (BollingerBand)i;
                                int periodCount = bollinger.PeriodCount;
                                // A positive period and at least that many closes are required.
                                // With a period of 20, 20 closes pass (20 >= 20) and 19 do not; a
                                // period of 0 or below never passes. Several segment branches use
                                // a strict greater-than test instead, so the same bar count can
                                // produce this band but not an RSI line.
                                if (periodCount > 0 && closeValues.Length >= periodCount) 
                                {
                                    // Uses the indicator's own standard deviation multiplier and
                                    // period. The results come back through the three out arrays,
                                    // which replace the nulls set above.
                                    bollinger.InternalCalculate(closeValues, lowValues, highValues, bollinger.NumberOfStandardDeviations, periodCount, out bMean, out bTop, out bBottom);
                                }
                                // Only the mean is tested; the top and bottom arrays are forwarded
                                // exactly as returned.
                                if (bMean != null)
                                {
                                    // Passes the chart's x-coordinates and the three band arrays
                                    // to the indicator for display.
                                    bollinger.InternalSetValues(this.dataValues, bMean, bTop, bBottom);
                                }
                                else
                                {
                                    // Clearing call, reached when the guard failed or the
                                    // calculation produced no mean: all four arguments are null.
                                    bollinger.InternalSetValues(null, null, null, null);
                                }
                            }
                            else if (i is DonchianChannels)
                            {
                                // This branch uses highs and lows only; closes play no part.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                DonchianChannels donchian = (DonchianChannels)i;
                                int periodCount = donchian.PeriodCount;
                                // Outputs start as null so that a skipped calculation leads to the
                                // clearing call.
                                double[] middle = null;
                                double[] lower = null;
                                double[] upper = null;
                                // Unlike the branch above, both the high and the low column are
                                // checked against the period, not the closes. With a period of 10,
                                // 10 highs and 10 lows pass and 9 of either do not.
                                if (periodCount > 0 && highValues.Length >= periodCount && lowValues.Length >= periodCount)
                                {
                                    // Outputs come back as middle, lower, upper, which is also the
                                    // order the setter below takes them.
                                    donchian.GetDonchianCannels(highValues, lowValues, periodCount, out middle, out lower, out upper);
                                }
                                // All three channel lines must exist for display; if any one is
                                // null, every argument of the setter call is null.
                                if (middle != null && lower != null && upper != null)
                                {
                                    donchian.SetDonchianChannelsData(this.dataValues, middle, lower, upper);
                                }
                                else
                                {
                                    donchian.SetDonchianChannelsData(null, null, null, null);
                                }
                            }
                            else if (i is FractalChaosBands)
                            {
                                // No period guard in this branch: the band calculation is always
                                // invoked, whatever the bar count.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                FractalChaosBands fractalBands = (FractalChaosBands)i;
                                double[] highBand = null;
                                double[] lowBand = null;
                                // Returns the high band and the low band through out parameters,
                                // computed from highs and lows.
                                fractalBands.GetFractalChaosBands(highValues, lowValues, out highBand, out lowBand);

                                // Both bands are needed for display; one null band clears both.
                                if (highBand != null && lowBand != null)
                                {
                                    // The x-coordinates field is passed twice, once as the x array
                                    // for each of the two bands.
                                    fractalBands.SetFractalChaosBandsData(this.dataValues, this.dataValues, highBand, lowBand);
                                }
                                else
                                {
                                    // The clearing call takes four nulls, matching the
                                    // four-argument display call above.
                                    fractalBands.SetFractalChaosBandsData(null, null, null, null);
                                }
                            }
                            else if (i is HighLowBands)
                            {
                                // Outputs start as null; the calculation below reads closes only,
                                // so no other column is extracted.
                                double[] bMean = null;
                                double[] bTop = null;
                                double[] bBottom = null;
                                HighLowBands highLowBands = (HighLowBands)i;
                                // Called without a guard; whether a result is produced depends
                                // only on the returned arrays.
                                highLowBands.GetHighLowBands(closeValues, out bMean, out bTop, out bBottom);
                                // Mean, top and bottom must all be present before anything is
                                // shown.
                                if (bMean != null && bTop != null && bBottom != null)
                                {
                                    highLowBands.SetHighLowBandsData(this.dataValues, bMean, bTop, bBottom);
                                }
                                else
                                {
                                    highLowBands.SetHighLowBandsData(null, null, null, null);
                                }
                            }
                            else if (i is IchimokuCloud)
                            {
                                // Highs and lows feed the calculation; closes are used only as a
                                // fallback for the last line.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] tenkan = null;
                                double[] kijun = null;
                                double[] chikou = null;
                                double[] senkouA = null;
                                double[] senkouB = null;
                                IchimokuCloud ichimoku = (IchimokuCloud)i;
                                // Five lines come back through out parameters in the order tenkan,
                                // kijun, chikou, senkouA, senkouB.
                                ichimoku.GetIchimokuCloud(highValues, lowValues, out tenkan, out kijun, out chikou, out senkouA, out senkouB);
                                // When senkouB comes back null the close series is substituted for
                                // it, so the setter always receives a fifth array. The other four
                                // outputs are passed on whether null or not.
                                if (senkouB == null)
                                {
                                    senkouB = closeValues;
                                }
                                // Called unconditionally, unlike most branches, and with the
                                // x-coordinates as the last argument rather than the first.
                                ichimoku.SetIchimokuCloudData(tenkan, kijun, chikou, senkouA, senkouB, this.dataValues);
                            }
                            else if (i is KeltnerChannels)
                            {
                                // Highs and lows are extracted here; closes come from the shared
                                // array, and the call below passes close, high, low in that order.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] bMean = null;
                                double[] bTop = null;
                                double[] bBottom = null;
                                KeltnerChannels keltner = (KeltnerChannels)i;
                                // No guard on the period or bar count precedes this call.
                                keltner.GetKeltnerChannels(closeValues, highValues, lowValues, out bMean, out bTop, out bBottom);
                                // All three channel arrays must be non-null to show; otherwise all
                                // are cleared.
                                if (bMean != null && bTop != null && bBottom != null)
                                {
                                    keltner.SetKeltnerChannelsData(this.dataValues, bMean, bTop, bBottom);
                                }
                                else
                                {
                                    keltner.SetKeltnerChannelsData(null, null, null, null);
                                }
                            }
                            else if (i is MedianPrice)
                            {
                                // Highs and lows are the only inputs here.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                MedianPrice medianPrice = (MedianPrice)i;
                                // Returns a single array directly instead of through out
                                // parameters, and that array alone decides between showing and
                                // clearing.
                                double[] bMean = medianPrice.GetMedianPrice(highValues, lowValues);
                                if (bMean != null)
                                {
                                    medianPrice.SetMedianPriceData(this.dataValues, bMean);
                                }
                                else
                                {
                                    // The two-argument clearing call mirrors the two-argument
                                    // display call above.
                                    medianPrice.SetMedianPriceData(null, null);
                                }
                            }
                            else if (i is MovingAverage)
                            {
                                // Holds the result of whichever of the two calculations below
                                // runs.
                                double[] maValues = null;
                                // Tested inside the moving average branch, so this path is reached
                                // only by indicators that also pass the MovingAverage test. The
                                // weighted variant needs volumes, while every other moving average
                                // works from closes alone.
                                if (i is VolumeWeightedMovingAverage)
                                {
                                    double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                    // The period is read through the MovingAverage cast, the same
                                    // property the plain path uses.
                                    maValues = ((VolumeWeightedMovingAverage)i).CalculateVWMA(closeValues, volumeValues, ((MovingAverage)i).PeriodCount);
                                }
                                else
                                {
                                    // Plain path: closes and the indicator's PeriodCount, with no
                                    // bar-count guard here, unlike the band branch above.
                                    maValues = ((MovingAverage)i).Calculate(closeValues, ((MovingAverage)i).PeriodCount);
                                }
                                // A null result from either calculation sends nulls to the same
                                // setter.
                                if (maValues != null)
                                {
                                    ((MovingAverage)i).SetMovingAverageData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((MovingAverage)i).SetMovingAverageData(null, null);
                                }
                            }
                            else if (i is MovingAverageEnvelopes)
                            {
                                // Declared without initial values; the out parameters of the call
                                // below assign all three.
                                double[] envelopeMean;
                                double[] envelopeTop;
                                double[] envelopeBottom;
                                MovingAverageEnvelopes envelopes = (MovingAverageEnvelopes)i;
                                // Computed from closes only; no period or length guard precedes
                                // it.
                                envelopes.GetMovingAverageEnvelopes(closeValues, out envelopeMean, out envelopeTop, out envelopeBottom);
                                // Mean, top and bottom must all be non-null to display.
                                if (envelopeMean != null && envelopeTop != null && envelopeBottom != null)
                                {
                                    envelopes.SetMovingAverageEnvelopesData(this.dataValues, envelopeMean, envelopeTop, envelopeBottom);
                                }
                                else
                                {
                                    envelopes.SetMovingAverageEnvelopesData(null, null, null, null);
                                }
                            }
                            else if (i is ParabolicSAR)
                            {
                                // The parabolic calculation takes highs and lows; closes are not
                                // used.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                ParabolicSAR sar = (ParabolicSAR)i;
                                // The result is returned directly, as a single array.
                                double[] sarValues = sar.GetParabolicSAR(highValues, lowValues);
                                // Only a non-null result reaches the setter. There is no else
                                // branch, so after a null result the indicator receives no setter
                                // call at all in this pass.
                                if (sarValues != null)
                                {
                                    sar.SetParabolicSARData(this.dataValues, sarValues);
                                }
                            }
                            else if (i is PrimeNumberBands)
                            {
                                double[] top;
                                double[] bottom;
                                PrimeNumberBands primeBands = (PrimeNumberBands)i;
                                // Closes produce two arrays, top and bottom, through out
                                // parameters.
                                primeBands.GetPrimeNumberBands(closeValues, out top, out bottom);
                                if (top != null && bottom != null)
                                {
                                    // This setter takes three arguments, the x-coordinates plus
                                    // the two bands, so the clearing call below passes three
                                    // nulls.
                                    primeBands.SetPrimeNumberBandsData(this.dataValues, top, bottom);
                                }
                                else
                                {
                                    primeBands.SetPrimeNumberBandsData(null, null, null);
                                }
                            }
                            else if (i is StandardErrorBands)
                            {
                                double[] bMean;
                                double[] bTop;
                                double[] bBottom;
                                StandardErrorBands errorBands = (StandardErrorBands)i;
                                // Mean, top and bottom are computed from closes alone.
                                errorBands.GetStandardErrorBands(closeValues, out bMean, out bTop, out bBottom);

                                // All three must be present; one null output clears the whole
                                // indicator.
                                if (bMean != null && bTop != null && bBottom != null)
                                {
                                    errorBands.SetStandardErrorBandsData(this.dataValues, bMean, bTop, bBottom);
                                }
                                else
                                {
                                    errorBands.SetStandardErrorBandsData(null, null, null, null);
                                }
                            }
                            else if (i is StollerAverageRangeChannel)
                            {
                                // Highs and lows are extracted for this channel; closes come from
                                // the shared array.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] middle = null;
                                double[] upper = null;
                                double[] lower = null;
                                StollerAverageRangeChannel stoller = (StollerAverageRangeChannel)i;
                                // Outputs arrive as middle, upper, lower, which differs from the
                                // middle, lower, upper order of the channel branch further up. The
                                // setter takes them in the same order they are returned.
                                stoller.GetStollerAverageRangeChannel(closeValues, highValues, lowValues, out middle, out upper, out lower);
                                // All three lines must be non-null to display.
                                if (middle != null && upper != null && lower != null)
                                {
                                    stoller.SetStollerAverageRangeChannelData(this.dataValues, middle, upper, lower);
                                }
                                else
                                {
                                    stoller.SetStollerAverageRangeChannelData(null, null, null, null);
                                } 
                            }
                            else if (i is SuperTrend)
                            {
                                // Highs and lows are needed alongside the shared closes.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Two outputs come back from the calculation: the values array and
                                // the levels array.
                                double[] superTrendValues;
                                double[] superTrendLevels;

                                ((SuperTrend)i).GetSuperTrend(closeValues, highValues, lowValues, ((SuperTrend)i).PeriodCount, out superTrendValues, out superTrendLevels);
                                // Only the values array decides between showing and clearing; the
                                // levels array is forwarded unchecked.
                                if (superTrendValues != null)
                                {
                                    ((SuperTrend)i).SetSuperTrendData(this.dataValues, superTrendValues, superTrendLevels);
                                }
                                else
                                {
                                    ((SuperTrend)i).SetSuperTrendData(null, null, null);
                                }
                            }
                            else if (i is TypicalPrice)
                            {
                                // The local name ttype refers to this branch's indicator. Inputs
                                // are passed to its calculation as high, low, close.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                TypicalPrice ttype = (TypicalPrice)i;
                                double[] typicalValues = ttype.GetTypicalPrice(highValues, lowValues, closeValues);
                                // A single returned array decides between display and clearing.
                                if (typicalValues != null)
                                {
                                    ttype.SetTypicalPriceData(this.dataValues, typicalValues);
                                }
                                else
                                {
                                    ttype.SetTypicalPriceData(null, null);
                                }
                            }
                            else if (i is WeightedClose)
                            {
                                // Takes the same three columns in the same order as the branch
                                // above, but uses its own calculation and setter.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                WeightedClose weightedClose = (WeightedClose)i;
                                double[] weightedValues = weightedClose.GetWeightedClose(highValues, lowValues, closeValues);
                                // Shown only when the returned array is non-null.
                                if (weightedValues != null)
                                {
                                    weightedClose.SetWeightedCloseData(this.dataValues, weightedValues);
                                }
                                else
                                {
                                    weightedClose.SetWeightedCloseData(null, null);
                                }
                            }
                            else if (i is Volume)
                            {
                                // Opens come from the local bar array and volumes from
                                // this.loadedData. The local was assigned from loadedData at the
                                // top of the pass, so both read the same bars.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(this.loadedData);
                                // The Volume branch has no null test and no clearing path; the
                                // x-coordinates, flags and volumes are always passed on.
                                double[] xValues = this.dataValues;
                                // One flag per bar, sized by the open column, with closeValues
                                // indexed by the same j.
                                bool[] rising = new bool[openValues.Length];
                                for (int j = 0; j < openValues.Length; j++)
                                {
                                    // A bar counts as falling only when its close is strictly
                                    // below its open. Open 10 with close 9.5 gives false, while
                                    // open 10 with close 10 or close 10.4 gives true, so flat bars
                                    // count as rising.
                                    if (closeValues[j] < openValues[j])
                                    {
                                        rising[j] = false;
                                    }
                                    else
                                    {
                                        rising[j] = true;
                                    }
                                }
                                ((Volume)i).SetIndicatorValues(xValues, rising, volumeValues);
                            }
                        }
                        // Second chain, for indicators that are also SegmentIndicator instances.
                        // It is a separate if rather than an else, so an indicator that matched a
                        // branch above and also passed this test would run a branch in each chain.
                        if (i is SegmentIndicator)
                        {
                            // Closes, highs, lows and volumes feed this calculation, which returns
                            // one array.
                            if (i is AccumulationDistribution)
                            {
                                double[] adValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                adValues = ((AccumulationDistribution)i).CalculateOutputData(closeValues, highValues, lowValues, volumeValues);
                                // A null array clears the series with two nulls; otherwise the
                                // series is updated on the x-coordinates.
                                if (adValues != null)
                                {
                                    ((AccumulationDistribution)i).UpdateSeries(this.dataValues, adValues);
                                }
                                else
                                {
                                    ((AccumulationDistribution)i).UpdateSeries(null, null);
                                }
                            }
                            else if (i is AccumulativeSwingIndex)
                            {
                                // Open, high and low are extracted here and closes come from the
                                // shared array; they are passed in open, high, low, close order.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] asiValues = ((AccumulativeSwingIndex)i).CalculateOutputData(openValues, highValues, lowValues, closeValues);
                                // The single returned array decides between updating and clearing.
                                if (asiValues != null)
                                {
                                    ((AccumulativeSwingIndex)i).UpdateSeries(this.dataValues, asiValues);
                                }
                                else
                                {
                                    ((AccumulativeSwingIndex)i).UpdateSeries(null, null);
                                }
                            }
                            else if (i is Aroon)
                            {
                                // The period is read once and passed explicitly to the
                                // calculation, which returns up and down lines through out
                                // parameters.
                                int periodCount = ((Aroon)i).PeriodCount;
                                double[] up;
                                double[] down;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                ((Aroon)i).CalculateIndicatorValues(highValues, lowValues, periodCount, out up, out down);
                                // Both lines are required for display; if either is null the
                                // three-argument clearing call runs.
                                if (up != null && down != null)
                                {
                                    ((Aroon)i).Paint(this.dataValues, up, down);
                                }
                                else
                                {
                                    ((Aroon)i).Paint(null, null, null);
                                }
                            }
                            else if (i is AroonOscillator)
                            {
                                // No period is passed: the oscillator is computed from highs and
                                // lows alone.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] aroonValues = ((AroonOscillator)i).CalculateIndicatorValues(highValues, lowValues);
                                // Painted on the x-coordinates when the array exists, otherwise
                                // painted with two nulls.
                                if (aroonValues != null)
                                {
                                    ((AroonOscillator)i).Paint(this.dataValues, aroonValues);
                                }
                                else
                                {
                                    ((AroonOscillator)i).Paint(null, null);
                                }
                            }
                            else if (i is AverageDirectionalIndex)
                            {
                                // The period is read first because the guard below compares it
                                // with the close count.
                                int periodCount = ((AverageDirectionalIndex)i).PeriodCount;
                                // Three outputs start as null so that a skipped calculation
                                // reaches the clearing call.
                                double[] top = null;
                                double[] middle = null;
                                double[] bottom = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Strict guard: with a period of 14, 14 closes are not enough and
                                // 15 are. Compare the greater-or-equal test of the band branch at
                                // the top of the overlay chain.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    ((AverageDirectionalIndex)i).Calculate(closeValues, highValues, lowValues, periodCount, out top, out middle, out bottom);
                                }
                                // Only top is tested; middle and bottom go to the painter as they
                                // came back.
                                if (top != null)
                                {
                                    ((AverageDirectionalIndex)i).Paint(this.dataValues, top, middle, bottom);
                                }
                                else
                                {
                                    ((AverageDirectionalIndex)i).Paint(null, null, null, null);
                                }
                            }
                            else if (i is AverageTrueRange)
                            {
                                // The period comes from the indicator, and maValues stays null
                                // unless the guard below passes.
                                int periodCount = ((AverageTrueRange)i).PeriodCount;
                                double[] maValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Same strict test as the branch above: closes must outnumber the
                                // period.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    // The explicitly passed period is the one the guard just
                                    // checked.
                                    maValues = ((AverageTrueRange)i).Calculate(closeValues, highValues, lowValues, periodCount);
                                }
                                // A non-null array is shown on the x-coordinates; otherwise both
                                // arguments are null.
                                if (maValues != null)
                                {
                                    ((AverageTrueRange)i).SetData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((AverageTrueRange)i).SetData(null, null);
                                }
                            }
                            else if (i is AwesomeOscillator)
                            {
                                // Starts as null so that a rejected period setting leads to the
                                // clearing call.
                                double[] aoValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Both periods must be positive. Unlike the neighbouring branches,
                                // there is no test against the number of bars.
                                if (((AwesomeOscillator)i).PeriodCountShort > 0 && ((AwesomeOscillator)i).PeriodCountLong > 0)
                                {
                                    // The periods are not passed in; the calculation receives only
                                    // highs and lows.
                                    aoValues = ((AwesomeOscillator)i).Calculate(highValues, lowValues);
                                }
                                if (aoValues != null)
                                {
                                    ((AwesomeOscillator)i).SetData(this.dataValues, aoValues);
                                }
                                else
                                {
                                    ((AwesomeOscillator)i).SetData(null, null);
                                }
                            }
                            else if (i is BalanceOfPower)
                            {
                                // All four price columns feed this calculation, passed in open,
                                // high, low, close order.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] bopValues = ((BalanceOfPower)i).CalculateIndicatorValues(openValues, highValues, lowValues, closeValues);
                                // The result array alone decides between updating the appearance
                                // and clearing it.
                                if (bopValues != null)
                                {
                                    ((BalanceOfPower)i).UpdateIndicatorAppearance(this.dataValues, bopValues);
                                }
                                else
                                {
                                    ((BalanceOfPower)i).UpdateIndicatorAppearance(null, null);
                                }
                            }
                            else if (i is CenterOfGravity)
                            {
                                // Two arrays are computed from closes only.
                                double[] top;
                                double[] bottom;
                                ((CenterOfGravity)i).CalculateIndicator(closeValues, out top, out bottom);
                                // Both arrays must be present; the clearing call passes three
                                // nulls to match the three-argument update.
                                if (top != null && bottom != null)
                                {
                                    ((CenterOfGravity)i).UpdateValuesToSeries(this.dataValues, top, bottom);
                                }
                                else
                                {
                                    ((CenterOfGravity)i).UpdateValuesToSeries(null, null, null);
                                }
                            }
                            else if (i is ChaikinMoneyFlow)
                            {
                                // Result starts as null so that a failed guard clears the
                                // indicator.
                                double[] cmfValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // A positive period and more closes than the period are required;
                                // the same period is then passed explicitly to the calculation.
                                if (((ChaikinMoneyFlow)i).PeriodCount > 0 && closeValues.Length > ((ChaikinMoneyFlow)i).PeriodCount)
                                {
                                    cmfValues = ((ChaikinMoneyFlow)i).Calculate(closeValues, highValues, lowValues, volumeValues, ((ChaikinMoneyFlow)i).PeriodCount);
                                }
                                // Shown only when the calculation produced an array.
                                if (cmfValues != null)
                                {
                                    ((ChaikinMoneyFlow)i).UpdateIndicatorValues(this.dataValues, cmfValues);
                                }
                                else
                                {
                                    ((ChaikinMoneyFlow)i).UpdateIndicatorValues(null, null);
                                }
                            }
                            else if (i is ChaikinOscillator)
                            {
                                // Starts as null, so both failing the guard and a null return from
                                // the calculation lead to the clearing call.
                                double[] cOscillator = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // Both periods must be positive, and the bar count is compared
                                // only with the slow period: fast 3 and slow 10 need at least 11
                                // closes. A fast period larger than the slow one is not rejected
                                // here.
                                if (((ChaikinOscillator)i).FastPeriodCount > 0 && ((ChaikinOscillator)i).SlowPeriodCount > 0 &&
                                    closeValues.Length > ((ChaikinOscillator)i).SlowPeriodCount)
                                {
                                    // Both periods are passed explicitly, fast before slow, after
                                    // closes, highs, lows and volumes.
                                    cOscillator = ((ChaikinOscillator)i).Calculate(closeValues, highValues, lowValues, volumeValues, ((ChaikinOscillator)i).FastPeriodCount, ((ChaikinOscillator)i).SlowPeriodCount);
                                }
                                if (cOscillator != null)
                                {
                                    ((ChaikinOscillator)i).UpdateIndicatorValues(this.dataValues, cOscillator);
                                }
                                else
                                {
                                    ((ChaikinOscillator)i).UpdateIndicatorValues(null, null);
                                }
                            }
                            else if (i is ChaikinVolatility)
                            {
                                // Highs and lows are the only inputs; no period guard precedes the
                                // call.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] cVolatility = ((ChaikinVolatility)i).CalculateValues(highValues, lowValues);
                                // The single array decides between updating the series points and
                                // clearing them.
                                if (cVolatility != null)
                                {
                                    ((ChaikinVolatility)i).UpdateSeriesPoints(this.dataValues, cVolatility);
                                }
                                else
                                {
                                    ((ChaikinVolatility)i).UpdateSeriesPoints(null, null);
                                }
                            }
                            else if (i is ChandeForecastOscillator)
                            {
                                // Closes only, with no guard before the call.
                                double[] maValues = ((ChandeForecastOscillator)i).CalculateValues(closeValues);
                                if (maValues != null)
                                {
                                    ((ChandeForecastOscillator)i).UpdateSeriesPoints(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((ChandeForecastOscillator)i).UpdateSeriesPoints(null, null);
                                }
                            }
                            else if (i is ChandeMomentumOscillator)
                            {
                                // The period comes from the indicator and is passed explicitly,
                                // without any positivity or length check here.
                                double[] maValues = ((ChandeMomentumOscillator)i).CalculateIndicator(closeValues, ((ChandeMomentumOscillator)i).PeriodCount);
                                if (maValues != null)
                                {
                                    ((ChandeMomentumOscillator)i).UpdateIndicatorSeries(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((ChandeMomentumOscillator)i).UpdateIndicatorSeries(null, null);
                                }
                            }
                            else if (i is CommodityChannelIndex)
                            {
                                // Starts as null so that the clearing call runs when the guard
                                // below fails.
                                double[] aPriceValues = null;
                                CommodityChannelIndex comm = (CommodityChannelIndex)i;
                                int periodCount = comm.PeriodCount;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Strict guard: with a period of 20, 21 closes pass and 20 do not.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    // The calculation receives closes, highs, lows and the checked
                                    // period.
                                    aPriceValues = comm.CalculateIndicator(closeValues, highValues, lowValues, periodCount);
                                }
                                // A null result, from either the guard or the calculation, takes
                                // the clearing path.
                                if (aPriceValues != null)
                                {
                                    comm.UpdateIndicatorSeries(this.dataValues, aPriceValues);
                                }
                                else
                                {
                                    comm.UpdateIndicatorSeries(null, null);
                                }
                            }
                            else if (i is CoppockCurve)
                            {
                                // The local name com refers to this branch's indicator; its
                                // calculation reads closes only.
                                CoppockCurve com = (CoppockCurve)i;
                                double[] maValues = com.Calculate(closeValues);
                                if (maValues != null)
                                {
                                    // The display method here is AddIndicatorData, taking the
                                    // x-coordinates and the result.
                                    com.AddIndicatorData(this.dataValues, maValues);
                                }
                                else
                                {
                                    com.AddIndicatorData(null, null);
                                }
                            }
                            else if (i is CorrelationCoefficient)
                            {
                                // A second series is fetched through GetDataValues for the
                                // indicator's SymbolToCompare. It is passed with this chart's
                                // closes, and the result is shown against this chart's
                                // x-coordinates.
                                double[] compareValues = GetDataValues(((CorrelationCoefficient)i).SymbolToCompare);
                                double[] maValues = ((CorrelationCoefficient)i).GetCorrelationCoefficient(closeValues, compareValues);
                                // Only the returned array is tested; a null compare series is not
                                // checked separately here.
                                if (maValues != null)
                                {
                                    ((CorrelationCoefficient)i).SetCorrelationCoefficientData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((CorrelationCoefficient)i).SetCorrelationCoefficientData(null, null);
                                }
                            }
                            else if (i is DetrendedPriceOscillator)
                            {
                                // Computed from closes only, with no period guard in this method.
                                double[] maValues = ((DetrendedPriceOscillator)i).GetDetrendedPriceOscillator(closeValues);
                                if (maValues != null)
                                {
                                    ((DetrendedPriceOscillator)i).SetDetrendedPriceOscillatorData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((DetrendedPriceOscillator)i).SetDetrendedPriceOscillatorData(null, null);
                                }
                            }
                            else if (i is EaseOfMovement)
                            {
                                // Highs, lows and volumes are used; closes are not.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // The single result array decides between updating and clearing.
                                double[] eomValues = ((EaseOfMovement)i).CalculateIndicatorValues(highValues, lowValues, volumeValues);
                                if (eomValues != null)
                                {
                                    ((EaseOfMovement)i).UpdateValues(this.dataValues, eomValues);
                                }
                                else
                                {
                                    ((EaseOfMovement)i).UpdateValues(null, null);
                                }
                            }
                            else if (i is EhlerFisherTransform)
                            {
                                // Highs and lows feed a calculation that returns two arrays
                                // through out parameters.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] fTransform;
                                double[] trigger;
                                ((EhlerFisherTransform)i).CalculateValues(highValues, lowValues, out fTransform, out trigger);
                                // Both the transform and the trigger must be non-null; otherwise
                                // three nulls are passed.
                                if (fTransform != null && trigger != null)
                                {
                                    ((EhlerFisherTransform)i).UpdateSeries(this.dataValues, fTransform, trigger);
                                }
                                else
                                {
                                    ((EhlerFisherTransform)i).UpdateSeries(null, null, null);
                                }
                            }
                            else if (i is ElderRayIndex)
                            {
                                // Highs and lows join the shared closes as inputs.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] bullPower;
                                double[] bearPower;
                                ((ElderRayIndex)i).Calculate(closeValues, highValues, lowValues, out bullPower, out bearPower);
                                // The test uses ||, so the setter is called when at least one of
                                // the two arrays exists and may receive a null for the other.
                                if (bullPower != null || bearPower != null)
                                {
                                    ((ElderRayIndex)i).SetData(this.dataValues, bullPower, bearPower);
                                }
                                else
                                {
                                    ((ElderRayIndex)i).SetData(null, null, null);
                                }
                            }
                            else if (i is EldersForceIndex)
                            {
                                // Volumes are the only extra column, and the period is passed
                                // explicitly from the indicator.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] forceValues = ((EldersForceIndex)i).CalculateIndicatorValues(closeValues, volumeValues, ((EldersForceIndex)i).PeriodCount);
                                // The display method for this indicator is
                                // UpdateDeMarkersChartValues, called on the x-coordinates or with
                                // two nulls.
                                if (forceValues != null)
                                {
                                    ((EldersForceIndex)i).UpdateDeMarkersChartValues(this.dataValues, forceValues);
                                }
                                else
                                {
                                    ((EldersForceIndex)i).UpdateDeMarkersChartValues(null, null);
                                }
                            }
                            else if (i is ElderThermometerCustom)
                            {
                                // The out arrays us and ds are assigned by the calculation below
                                // from highs and lows.
                                double[] us;
                                double[] ds;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((ElderThermometerCustom)i).CalculateValues(highValues, lowValues, out us, out ds);
                                // The single & evaluates both comparisons, unlike &&, but on bools
                                // the result is the same: both arrays must be non-null.
                                if (us != null & ds != null)
                                {
                                    ((ElderThermometerCustom)i).SetValues(this.dataValues, us, ds);
                                }
                                else
                                {
                                    ((ElderThermometerCustom)i).SetValues(null, null, null);
                                }
                            }
                            else if (i is FractalChaosOscillator)
                            {
                                // Highs and lows only, with the result returned directly.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] fcOscillator = ((FractalChaosOscillator)i).CalculateFractalChaosOscillator(highValues, lowValues);
                                // Values are added on the x-coordinates when present; otherwise
                                // two nulls are added.
                                if (fcOscillator != null)
                                {
                                    ((FractalChaosOscillator)i).AddFractalChaosOscillatorValues(this.dataValues, fcOscillator);
                                }
                                else
                                {
                                    ((FractalChaosOscillator)i).AddFractalChaosOscillatorValues(null, null);
                                }
                            }
                            else if (i is GopalakrishnanRangeIndex)
                            {
                                // Highs and lows only, with the result returned directly as one
                                // array.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] griValues = ((GopalakrishnanRangeIndex)i).CalculateGopalakrishnanRangeIndex(highValues, lowValues);
                                // The add method receives the x-coordinates and the array, or two
                                // nulls.
                                if (griValues != null)
                                {
                                    ((GopalakrishnanRangeIndex)i).AddGopalakrishnanRangeIndexValues(this.dataValues, griValues);
                                }
                                else
                                {
                                    ((GopalakrishnanRangeIndex)i).AddGopalakrishnanRangeIndexValues(null, null);
                                }
                            }
                            else if (i is HighMinusLow)
                            {
                                // The result is computed from highs and lows.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Returned directly; its null test picks between the two SetValues
                                // calls below.
                                double[] hmlValues = ((HighMinusLow)i).CalculateValues(highValues, lowValues);
                                if (hmlValues != null)
                                {
                                    ((HighMinusLow)i).SetValues(this.dataValues, hmlValues);
                                }
                                else
                                {
                                    ((HighMinusLow)i).SetValues(null, null);
                                }
                            }
                            else if (i is HistoricalVolatilityIndex)
                            {
                                // Closes only; the result drives the same show-or-clear choice as
                                // the branches around it.
                                double[] hvIndexValues = ((HistoricalVolatilityIndex)i).CalculateValues(closeValues);
                                if (hvIndexValues != null)
                                {
                                    ((HistoricalVolatilityIndex)i).SetValues(this.dataValues, hvIndexValues);
                                }
                                else
                                {
                                    ((HistoricalVolatilityIndex)i).SetValues(null, null);
                                }
                            }
                            else if (i is IntradayMomentumIndex)
                            {
                                // Opens are extracted here and paired with the shared closes.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                // The calculation method is called by its name as it stands,
                                // _getIntradayMomentumIndex, with open before close.
                                double[] imiValues = ((IntradayMomentumIndex)i)._getIntradayMomentumIndex(openValues, closeValues);
                                if (imiValues != null)
                                {
                                    ((IntradayMomentumIndex)i).UpdateIndicator(this.dataValues, imiValues);
                                }
                                else
                                {
                                    ((IntradayMomentumIndex)i).UpdateIndicator(null, null);
                                }
                            }
                            else if (i is KlingerVolumeOscillator)
                            {
                                // Highs, lows and volumes are extracted; closes come from the
                                // shared array.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // Three outputs: the oscillator line, its signal and a histogram.
                                double[] kVolumeOscillator;
                                double[] kvoSignal;
                                double[] kvoHistogram;
                                ((KlingerVolumeOscillator)i).CalculateIndicatorsLine(closeValues, highValues, lowValues, volumeValues, out kVolumeOscillator, out kvoSignal, out kvoHistogram);
                                // Only the oscillator line is tested; signal and histogram are
                                // forwarded as returned, and a constant 1 is passed as the last
                                // argument on both paths.
                                if (kVolumeOscillator != null)
                                {
                                    ((KlingerVolumeOscillator)i).DrawLines(this.dataValues, kVolumeOscillator, kvoSignal, kvoHistogram, 1);
                                }
                                else
                                {
                                    ((KlingerVolumeOscillator)i).DrawLines(null, null, null, null, 1);
                                }
                            }
                            else if (i is Kurtosis)
                            {
                                // Closes only, with the result returned directly.
                                double[] kTosis = ((Kurtosis)i).CalculateKurtosisValues(closeValues);
                                // The update call receives the x-coordinates and the result, or
                                // two nulls.
                                if (kTosis != null)
                                {
                                    ((Kurtosis)i).UpdateData(this.dataValues, kTosis);
                                }
                                else
                                {
                                    ((Kurtosis)i).UpdateData(null, null);
                                }
                            }
                            else if (i is LinearRegression)
                            {
                                // lrValues starts as null and is the one output tested; ds, us and
                                // rsquared are also filled by the call.
                                double[] lrValues = null;
                                double[] ds;
                                double[] us;
                                double[] rsquared;
                                ((LinearRegression)i).CalculateLinearRegressionValues(closeValues, out lrValues, out ds, out us, out rsquared);
                                // On success, the two sub-series lrSlope and lrIntercept first
                                // copy the indicator's stack order and visibility. The rsquared
                                // array then goes to UpdateData, lrValues to lrSlope and the ds/us
                                // pair to lrIntercept, all on this.dataValues. On failure, both
                                // sub-series get 0 for stack order and visibility and every array
                                // argument is null.
                                if (lrValues != null)
                                {
                                    ((LinearRegression)i).lrSlope.StackOrderNumeric = ((LinearRegression)i).StackOrderNumeric;
                                    ((LinearRegression)i).lrIntercept.StackOrderNumeric = ((LinearRegression)i).StackOrderNumeric;
                                    ((LinearRegression)i).lrSlope.Visibility = ((LinearRegression)i).Visibility;
                                    ((LinearRegression)i).lrIntercept.Visibility = ((LinearRegression)i).Visibility;
                                    ((LinearRegression)i).UpdateData(this.dataValues, rsquared);
                                    ((LinearRegression)i).lrSlope.ConnectPoints(this.dataValues, lrValues);
                                    ((LinearRegression)i).lrIntercept.ConnectPoints(this.dataValues, ds, us);
                                }
                                else
                                {
                                    ((LinearRegression)i).lrSlope.StackOrderNumeric = 0;
                                    ((LinearRegression)i).lrIntercept.StackOrderNumeric = 0;
                                    ((LinearRegression)i).lrSlope.Visibility = 0;
                                    ((LinearRegression)i).lrIntercept.Visibility = 0;
                                    ((LinearRegression)i).UpdateData(null, null);
                                    ((LinearRegression)i).lrSlope.ConnectPoints(null, null);
                                    ((LinearRegression)i).lrIntercept.ConnectPoints(null, null, null);
                                }
                            }
                            else if (i is MarketFacilitationIndex)
                            {
                                // Highs, lows and volumes are the inputs; closes are not used.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] mfiValues;
                                // Alongside the values, the calculation returns one int category
                                // per result through a second out parameter.
                                int[] mfiCategories;
                                ((MarketFacilitationIndex)i).Calculate(highValues, lowValues, volumeValues, out mfiValues, out mfiCategories);
                                // Both arrays must exist. Note that ShowOnChart takes the
                                // categories before the values.
                                if (mfiValues != null && mfiCategories != null)
                                {
                                    ((MarketFacilitationIndex)i).ShowOnChart(this.dataValues, mfiCategories, mfiValues);
                                }
                                else
                                {
                                    ((MarketFacilitationIndex)i).ShowOnChart(null, null, null);
                                }
                            }
                            else if (i is MassIndex)
                            {
                                // The period is read up front for the guard below.
                                int periodCount = ((MassIndex)i).PeriodCount;
                                // Starts as null so that a failed guard shows nothing.
                                double[] maValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Here the high column, not the closes, is compared with the
                                // period, strictly: period 25 needs 26 highs.
                                if (periodCount > 0 && highValues.Length > periodCount)
                                {
                                    // Only highs, lows and the checked period reach the
                                    // calculation.
                                    maValues = ((MassIndex)i).Calculate(highValues, lowValues, periodCount);
                                }
                                if (maValues != null)
                                {
                                    ((MassIndex)i).ShowOnChart(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((MassIndex)i).ShowOnChart(null, null);
                                }
                            }
                            else if (i is MomentumOscillator)
                            {
                                // Closes only, with the result returned directly and no guard.
                                double[] maValues = ((MomentumOscillator)i).GetMomentumOscillator(closeValues);
                                if (maValues != null)
                                {
                                    ((MomentumOscillator)i).SetMomentumOscillatorData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((MomentumOscillator)i).SetMomentumOscillatorData(null, null);
                                }
                            }
                            else if (i is MoneyFlowIndex)
                            {
                                // Cast once into mIndex so that the period, calculation and
                                // display calls share one typed reference.
                                MoneyFlowIndex mIndex = (MoneyFlowIndex)i;
                                int periodCount = mIndex.PeriodCount;
                                double[] maValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // Strict guard on closes: a period of 14 needs at least 15 bars.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    // Closes, highs, lows, volumes and the period are passed in
                                    // that order.
                                    maValues = mIndex.Calculate(closeValues, highValues, lowValues, volumeValues, periodCount);
                                }
                                if (maValues != null)
                                {
                                    // Shown on the x-coordinates when a result exists.
                                    mIndex.ShowOnChart(this.dataValues, maValues);
                                }
                                else
                                {
                                    // Clearing call with two nulls.
                                    mIndex.ShowOnChart(null, null);
                                }
                            }
                            else if (i is MovingAverageConvergenceDivergence)
                            {
                                // Three periods are read from the indicator, and all must be
                                // positive for the calculation to run.
                                int longPeriod = ((MovingAverageConvergenceDivergence)i).LongPeriodCount;
                                int shortPeriod = ((MovingAverageConvergenceDivergence)i).ShortPeriodCount;
                                int signalPeriod = ((MovingAverageConvergenceDivergence)i).SignalPeriodCount;
                                double[] macdValues = null;
                                double[] signalValues = null;
                                double[] histogramValues = null;
                                // Holds the calculation's own success flag; it stays false when
                                // the guard skips the call.
                                bool anyResults = false;

                                if (longPeriod > 0 && shortPeriod > 0 && signalPeriod > 0)
                                {
                                    // Returns a success flag and fills the MACD, signal and
                                    // histogram arrays through out parameters.
                                    anyResults = ((MovingAverageConvergenceDivergence)i).CalculateIndicatorValue(closeValues, longPeriod, shortPeriod, signalPeriod, out macdValues, out signalValues, out histogramValues);
                                }
                                // Display needs a true flag and a non-empty MACD array. The else
                                // path still forwards whatever arrays were produced, with null in
                                // place of this.dataValues; a constant 1 is passed on both paths.
                                if (anyResults && macdValues != null && macdValues.Length > 0)
                                {
                                    ((MovingAverageConvergenceDivergence)i).SetIndicatorValues(this.dataValues, macdValues, signalValues, histogramValues, 1);
                                }
                                else
                                {
                                    ((MovingAverageConvergenceDivergence)i).SetIndicatorValues(null, macdValues, signalValues, histogramValues, 1);
                                }
                            }
                            else if (i is MovingAverageConvergenceDivergenceCustom)
                            {
                                // All three outputs start as null and are passed on in both paths
                                // below.
                                double[] macdValues = null;
                                double[] signalValues = null;
                                double[] histogramValues = null;
                                MovingAverageConvergenceDivergenceCustom macdCustom = (MovingAverageConvergenceDivergenceCustom)i;
                                // The && chain short-circuits, so a false return skips the array
                                // tests. An empty MACD array also takes the else path, which
                                // forwards the out arrays with null x-coordinates.
                                if (macdCustom.Recalculate(closeValues, out macdValues, out signalValues, out histogramValues) && macdValues != null && macdValues.Length > 0)
                                {
                                    macdCustom.UpdateUi(this.dataValues, macdValues, signalValues, histogramValues, 1);
                                }
                                else
                                {
                                    macdCustom.UpdateUi(null, macdValues, signalValues, histogramValues, 1);
                                }
                            }
                            else if (i is NegativeVolumeIndex)
                            {
                                // Volumes are paired with the shared closes.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] nviValues = ((NegativeVolumeIndex)i).CalculateValues(closeValues, volumeValues);
                                // The returned array decides between updating and clearing the
                                // series.
                                if (nviValues != null)
                                {
                                    ((NegativeVolumeIndex)i).UpdateSeries(this.dataValues, nviValues);
                                }
                                else
                                {
                                    ((NegativeVolumeIndex)i).UpdateSeries(null, null);
                                }
                            }
                            else if (i is OnBalanceVolume)
                            {
                                // Same inputs as the branch above, closes and volumes, but a
                                // separate calculation and series.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] obvValues = ((OnBalanceVolume)i).CalculateValues(closeValues, volumeValues);
                                if (obvValues != null)
                                {
                                    ((OnBalanceVolume)i).UpdateSeries(this.dataValues, obvValues);
                                }
                                else
                                {
                                    ((OnBalanceVolume)i).UpdateSeries(null, null);
                                }
                            }
                            else if (i is OpenInterest)
                            {
                                // Which bar set feeds open interest is chosen below; both locals
                                // stay null when neither condition holds.
                                OhlcData[] dataValuesToUse = null;
                                double[] xValuesToUse = null;

                                // Historical bars and their x-values are used only when unlisted
                                // bars exist, historicalBars is non-null and the price chart is
                                // Candle or Bars; for any other chart type the loaded bars are
                                // used.
                                if (this.hasUnlistedBars && this.historicalBars != null
                                    && (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars))
                                {
                                    // The historical bars are paired with historicalValues so that
                                    // the x array matches this bar set rather than the loaded one.
                                    dataValuesToUse = this.historicalBars;
                                    xValuesToUse = this.historicalValues;
                                }
                                else if (this.loadedData != null)
                                {
                                    // Fallback to the loaded bars and the usual x-coordinates
                                    // field.
                                    dataValuesToUse = this.loadedData;
                                    xValuesToUse = this.dataValues;
                                }
                                // Open interest is extracted from whichever bar set was chosen.
                                // AddValues follows on every path, with the indicator's LineWidth
                                // cast to float; this branch has no clearing call.
                                double[] openInterestValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(dataValuesToUse);
                                ((OpenInterest)i).AddValues(xValuesToUse, openInterestValues, (float)((OpenInterest)i).LineWidth);
                            }
                            else if (i is PercentagePriceOscillator)
                            {
                                // Three periods are read from the indicator; each must be positive
                                // before the calculation runs.
                                int longPeriod = ((PercentagePriceOscillator)i).LongPeriodCount;
                                int shortPeriod = ((PercentagePriceOscillator)i).ShortPeriodCount;
                                int signal = ((PercentagePriceOscillator)i).SignalPeriodCount;
                                double[] ppoValues = null;
                                double[] ppoSignal = null;
                                double[] ppoHistogram = null;
                                // The calculation's success flag; it remains false when the guard
                                // skips the call.
                                bool anyResults = false;

                                if (longPeriod > 0 && shortPeriod > 0 && signal > 0)
                                {
                                    anyResults = ((PercentagePriceOscillator)i).CalculateValues(closeValues, longPeriod, shortPeriod, signal, out ppoValues, out ppoSignal, out ppoHistogram);
                                }
                                // Drawing needs success and a non-empty result; otherwise the
                                // arrays go out with null x-coordinates.
                                if (anyResults && ppoValues != null && ppoValues.Length > 0)
                                {
                                    // Width 1 on the display path; the else path passes the
                                    // literal 1, which converts to the same float.
                                    float width = 1f;
                                    ((PercentagePriceOscillator)i).UpdateGraphicsWithValues(this.dataValues, ppoValues, ppoSignal, ppoHistogram, width);
                                }
                                else
                                {
                                    ((PercentagePriceOscillator)i).UpdateGraphicsWithValues(null, ppoValues, ppoSignal, ppoHistogram, 1);
                                }
                            }
                            else if (i is PerformanceIndex)
                            {
                                // Closes only; the method name PerformanceIndex_Calculate is used
                                // as it stands.
                                double[] pIndex = ((PerformanceIndex)i).PerformanceIndex_Calculate(closeValues);
                                if (pIndex != null)
                                {
                                    ((PerformanceIndex)i).RefreshIndicatorSeries(this.dataValues, pIndex);
                                }
                                else
                                {
                                    ((PerformanceIndex)i).RefreshIndicatorSeries(null, null);
                                }
                            }
                            else if (i is PositiveVolumeIndex)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // Closes and volumes go to the calculation; the result drives
                                // RefreshIndicatorSeries.
                                double[] pviValues = ((PositiveVolumeIndex)i).PositiveVolumeIndex_Calculate(closeValues, volumeValues);
                                if (pviValues != null)
                                {
                                    ((PositiveVolumeIndex)i).RefreshIndicatorSeries(this.dataValues, pviValues);
                                }
                                else
                                {
                                    ((PositiveVolumeIndex)i).RefreshIndicatorSeries(null, null);
                                }
                            }
                            else if (i is PrettyGoodOscillator)
                            {
                                // Highs and lows are extracted and passed after the closes.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Returns one array; AddDataPoints receives it or two nulls.
                                double[] pgoValues = ((PrettyGoodOscillator)i).Calculate(closeValues, highValues, lowValues);
                                if (pgoValues != null)
                                {
                                    ((PrettyGoodOscillator)i).AddDataPoints(this.dataValues, pgoValues);
                                }
                                else
                                {
                                    ((PrettyGoodOscillator)i).AddDataPoints(null, null);
                                }
                            }
                            else if (i is PriceVolumeTrend)
                            {
                                // Volumes are paired with the shared closes.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // Closes come before volumes in the argument list.
                                double[] pvtValues = ((PriceVolumeTrend)i).Calculate(closeValues, volumeValues);
                                if (pvtValues != null)
                                {
                                    ((PriceVolumeTrend)i).AddDataPoints(this.dataValues, pvtValues);
                                }
                                else
                                {
                                    ((PriceVolumeTrend)i).AddDataPoints(null, null);
                                }
                            }
                            else if (i is PrimeNumberOscillator)
                            {
                                // Closes only; ShowValues displays the result or clears with two
                                // nulls.
                                double[] pnoValues = ((PrimeNumberOscillator)i).CalculateValues(closeValues);
                                if (pnoValues != null)
                                {
                                    ((PrimeNumberOscillator)i).ShowValues(this.dataValues, pnoValues);
                                }
                                else
                                {
                                    ((PrimeNumberOscillator)i).ShowValues(null, null);
                                }
                            }
                            else if (i is QStick)
                            {
                                // Opens are extracted here and paired with the shared closes;
                                // highs and lows are not needed.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                // Open is passed before close.
                                double[] qstickValues = ((QStick)i).CalculateValues(openValues, closeValues);
                                if (qstickValues != null)
                                {
                                    ((QStick)i).ShowValues(this.dataValues, qstickValues);
                                }
                                else
                                {
                                    ((QStick)i).ShowValues(null, null);
                                }
                            }
                            else if (i is RainbowOscillator)
                            {
                                // Three out arrays come from a two-step API: prepareValuesForApply
                                // fills them from closes.
                                double[] up;
                                double[] middle;
                                double[] down;
                                ((RainbowOscillator)i).prepareValuesForApply(closeValues, out up, out middle, out down);
                                // applyValuesAfterPrepare then runs with real arrays only when all
                                // three exist; otherwise it receives four nulls.
                                if (up != null && middle != null && down != null)
                                {
                                    ((RainbowOscillator)i).applyValuesAfterPrepare(this.dataValues, up, middle, down);
                                }
                                else
                                {
                                    ((RainbowOscillator)i).applyValuesAfterPrepare(null, null, null, null);
                                }
                            }
                            else if (i is RandomWalkIndex)
                            {

                                // The out arrays up and down are assigned by the call below from
                                // closes, highs and lows.
                                double[] up;
                                double[] down;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((RandomWalkIndex)i).calculateRandomWalkIndex(closeValues, highValues, lowValues, out up, out down);
                                // Both arrays must be present; the clearing call passes three
                                // nulls.
                                if (up != null && down != null)
                                {
                                    ((RandomWalkIndex)i).updateRandomWalkIndexSeriesData(this.dataValues, up, down);
                                }
                                else
                                {
                                    ((RandomWalkIndex)i).updateRandomWalkIndexSeriesData(null, null, null);
                                }
                            }
                            else if (i is RangeActionVerificationIndex)
                            {
                                // Closes only; UpdateChartObjects takes the result or two nulls.
                                double[] raviValues = ((RangeActionVerificationIndex)i).CalculateIndicator(closeValues);
                                if (raviValues != null)
                                {
                                    ((RangeActionVerificationIndex)i).UpdateChartObjects(this.dataValues, raviValues);
                                }
                                else
                                {
                                    ((RangeActionVerificationIndex)i).UpdateChartObjects(null, null);
                                }
                            }
                            else if (i is RateOfChange)
                            {
                                // Cast once into rRate so that the period, calculation and update
                                // calls share one reference.
                                RateOfChange rRate = (RateOfChange)i;
                                int periodCount = rRate.PeriodCount;
                                double[] maValues = null;
                                // Greater-or-equal guard: 10 closes are enough for a period of 10
                                // here, while the RSI branch below would need 11.
                                if (periodCount > 0 && closeValues.Length >= periodCount)
                                {
                                    // The checked period is passed explicitly.
                                    maValues = rRate.CalculateIndicator(closeValues, periodCount);
                                }
                                // A null result, from either the guard or the calculation, clears
                                // the chart objects.
                                if (maValues != null)
                                {
                                    rRate.UpdateChartObjects(this.dataValues, maValues);
                                }
                                else
                                {

                                    // Same update method with two nulls.
                                    rRate.UpdateChartObjects(null, null);
                                }
                            }
                            else if (i is RelativeStrengthIndex)
                            {
                                // Cast once into rsi for the period, calculation and setter calls
                                // below.
                                RelativeStrengthIndex rsi = (RelativeStrengthIndex)i;
                                int periodCount = rsi.PeriodCount;
                                double[] rsiValues = null;
                                // Strict guard: closes must outnumber the period, so a period of
                                // 14 needs 15 closes.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    // Only closes and the checked period reach the calculation.
                                    rsiValues = rsi.CalculateRsi(closeValues, periodCount);
                                }
                                if (rsiValues != null)
                                {
                                    // Shows the result on the x-coordinates.
                                    rsi.SetData(this.dataValues, rsiValues);
                                }
                                else
                                {
                                    // Clearing call with two nulls.
                                    rsi.SetData(null, null);
                                }
                            }
                            else if (i is SchaffTrendCycle)
                            {
                                // Highs and lows are extracted for the calculation below.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Closes, highs and lows are passed in that order, and the result
                                // comes back as one array.
                                double[] stcValues = ((SchaffTrendCycle)i).Calculate(closeValues, highValues, lowValues);
                                if (stcValues != null)
                                {
                                    ((SchaffTrendCycle)i).UpdateValues(this.dataValues, stcValues);
                                }
                                else
                                {
                                    ((SchaffTrendCycle)i).UpdateValues(null, null);
                                }
                            }
                            else if (i is SchaffTrendCycleSignal)
                            {
                                // Same inputs as the branch above, for the signal variant.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Despite the word Update in its name, this method returns the
                                // array that is then null-tested and handed to UpdateIndicator.
                                double[] stcsValues = ((SchaffTrendCycleSignal)i).UpdateSchaffTrendCycleSignalValues(closeValues, highValues, lowValues);
                                if (stcsValues != null)
                                {
                                    ((SchaffTrendCycleSignal)i).UpdateIndicator(this.dataValues, stcsValues);
                                }
                                else
                                {
                                    ((SchaffTrendCycleSignal)i).UpdateIndicator(null, null);
                                }
                            }
                            else if (i is Skewness)
                            {
                                // Closes only; ProcessValues returns the array and Refresh
                                // displays it.
                                double[] skewValues = ((Skewness)i).ProcessValues(closeValues);
                                if (skewValues != null)
                                {
                                    ((Skewness)i).Refresh(this.dataValues, skewValues);
                                }
                                else
                                {
                                    ((Skewness)i).Refresh(null, null);
                                }
                            }
                            else if (i is SQNTrend)
                            {
                                // Same ProcessValues and Refresh pair as the branch above, applied
                                // to this indicator's closes.
                                double[] sqnValues = ((SQNTrend)i).ProcessValues(closeValues);
                                if (sqnValues != null)
                                {
                                    ((SQNTrend)i).Refresh(this.dataValues, sqnValues);
                                }
                                else
                                {
                                    ((SQNTrend)i).Refresh(null, null);
                                }
                            }
                            else if (i is StandardDeviation)
                            {
                                // Cast once into stdDev for the period, average type and setter
                                // calls below.
                                StandardDeviation stdDev = (StandardDeviation)i;
                                int periodCount = stdDev.PeriodCount;
                                // The too-few-bars case is handled first: a period above the close
                                // count clears at once. A period equal to the count continues to
                                // the calculation.
                                if (periodCount > closeValues.Length)
                                {
                                    stdDev.SetCalculatedStandardDeviation(null, null);
                                }
                                else
                                {
                                    // Closes are first averaged with the indicator's
                                    // MovingAverageType via TechnicalAnalysisRoutines, with null
                                    // as the fourth argument. The standard deviation is then
                                    // computed from that averaged array rather than from the raw
                                    // closes.
                                    double[] averaged = TechnicalAnalysisRoutines.CalculateTechnicalIndicator(closeValues, periodCount, stdDev.MovingAverageType, null);
                                    double[] stdDevValues = null;
                                    // A second guard applies to the averaged array: it must be
                                    // longer than a positive period, or the result stays null and
                                    // the indicator is cleared.
                                    if (periodCount > 0 && averaged.Length > periodCount)
                                    {
                                        // The averaged array, not the closes, is the input here.
                                        stdDevValues = stdDev.CalculateData(averaged, periodCount);
                                    }
                                    if (stdDevValues != null)
                                    {
                                        // Shown on the x-coordinates when a result exists.
                                        stdDev.SetCalculatedStandardDeviation(this.dataValues, stdDevValues);
                                    }
                                    else
                                    {
                                        // Clearing call, reached when the second guard fails or
                                        // the calculation returns null.
                                        stdDev.SetCalculatedStandardDeviation(null, null);
                                    }
                                }
                            }
                            else if (i is StandardError)
                            {
                                // Closes only, with no guard before the call.
                                double[] errorValues = ((StandardError)i).CalculateData(closeValues);
                                if (errorValues != null)
                                {
                                    ((StandardError)i).SetCalculatedStandardError(this.dataValues, errorValues);
                                }
                                else
                                {
                                    ((StandardError)i).SetCalculatedStandardError(null, null);
                                }
                            }
                            else if (i is StochasticMomentumIndex)
                            {
                                // Two out arrays, momentum and signal, are filled by the
                                // calculation from closes, highs and lows.
                                double[] sMomentum;
                                double[] smiSignal;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((StochasticMomentumIndex)i).CalculateIndicatorValues(closeValues, highValues, lowValues, out sMomentum, out smiSignal);
                                // Both arrays are required. The display method takes the
                                // x-coordinates and both arrays, and its clearing call passes
                                // three nulls.
                                if (sMomentum != null && smiSignal != null)
                                {
                                    ((StochasticMomentumIndex)i).CalculateIndicatorValuesAndDrawGraph(this.dataValues, sMomentum, smiSignal);
                                }
                                else
                                {
                                    ((StochasticMomentumIndex)i).CalculateIndicatorValuesAndDrawGraph(null, null, null);
                                }
                            }
                            else if (i is StochasticOscillator)
                            {
                                // The period is read for the guard; both outputs start as null.
                                int periodCount = ((StochasticOscillator)i).PeriodCount;
                                double[] stochOscill = null;
                                double[] signalValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                // Strict guard on closes. The period gates the call but is not
                                // passed to GetStochOscData.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    ((StochasticOscillator)i).GetStochOscData(closeValues, highValues, lowValues, out stochOscill, out signalValues);
                                }
                                // Only the main oscillator array is tested; the signal array is
                                // forwarded as returned.
                                if (stochOscill != null)
                                {
                                    ((StochasticOscillator)i).UpdateOscillatorData(this.dataValues, stochOscill, signalValues);
                                }
                                else
                                {
                                    ((StochasticOscillator)i).UpdateOscillatorData(null, null, null);
                                }
                            }
                            else if (i is StochasticOscillatorSmoothed)
                            {
                                // The smoothed variant fills its value and signal arrays through
                                // out parameters.
                                double[] stochValues;
                                double[] stochSignal;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((StochasticOscillatorSmoothed)i).InternalCalculateStochasticOscillatorSmoothed(closeValues, highValues, lowValues, out stochValues, out stochSignal);
                                // Both arrays must be present before they are added to the series.
                                if (stochValues != null && stochSignal != null)
                                {
                                    ((StochasticOscillatorSmoothed)i).AddCalculatedValuesToSeries(this.dataValues, stochValues, stochSignal);
                                }
                                else
                                {
                                    ((StochasticOscillatorSmoothed)i).AddCalculatedValuesToSeries(null, null, null);
                                }
                            }
                            else if (i is SwingIndex)
                            {
                                // Open, high and low are extracted; closes come from the shared
                                // array, and all four are passed in open, high, low, close order.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] siValues = ((SwingIndex)i).CalculateIndicatorValues(openValues, highValues, lowValues, closeValues);
                                // The single result decides between updating and clearing the
                                // series.
                                if (siValues != null)
                                {
                                    ((SwingIndex)i).UpdateIndicatorSeries(this.dataValues, siValues);
                                }
                                else
                                {
                                    ((SwingIndex)i).UpdateIndicatorSeries(null, null);
                                }
                            }
                            else if (i is TradeVolumeIndex)
                            {
                                // Closes and volumes feed the calculation.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] tviValues = ((TradeVolumeIndex)i).CalculateIndicatorValues(closeValues, volumeValues);
                                // The update receives the x-coordinates and the result, or two
                                // nulls.
                                if (tviValues != null)
                                {
                                    ((TradeVolumeIndex)i).UpdateIndicatorSeries(this.dataValues, tviValues);
                                }
                                else
                                {
                                    ((TradeVolumeIndex)i).UpdateIndicatorSeries(null, null);
                                }
                            }
                            else if (i is TripleExponentialAverage)
                            {
                                // Cast once into trix; both outputs start as null so that a failed
                                // guard clears.
                                TripleExponentialAverage trix = (TripleExponentialAverage)i;
                                int periodCount = trix.PeriodCount;
                                double[] ds = null;
                                double[] us = null;
                                // Strict guard on closes: a period of 9 needs at least 10.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    // The checked period is passed explicitly, and two arrays come
                                    // back through out parameters.
                                    trix.GetIndicatorValues(closeValues, periodCount, out ds, out us);
                                }
                                // Only ds is tested; us is forwarded to AddPoints as it came back.
                                if (ds != null)
                                {
                                    trix.AddPoints(this.dataValues, ds, us);
                                }
                                else
                                {
                                    // Clearing call with three nulls.
                                    trix.AddPoints(null, null, null);
                                }
                            }
                            else if (i is TrueStrengthIndex)
                            {
                                // Two out arrays are filled from closes alone by the call below.
                                double[] ds;
                                double[] us;
                                ((TrueStrengthIndex)i).CalculateIndicatorValues(closeValues, out ds, out us);
                                // Both must be non-null for the series update.
                                if (ds != null && us != null)
                                {
                                    ((TrueStrengthIndex)i).UpdateSeriesData(this.dataValues, ds, us);
                                }
                                else
                                {
                                    ((TrueStrengthIndex)i).UpdateSeriesData(null, null, null);
                                }
                            }
                            else if (i is TwiggsMoneyFlow)
                            {
                                // Closes, highs, lows and volumes are all used.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // The calculation takes close, high, low, volume in that order and
                                // returns one array.
                                double[] twIndexValues = ((TwiggsMoneyFlow)i).CalculateValuesFromOhlcData(closeValues, highValues, lowValues, volumeValues);
                                if (twIndexValues != null)
                                {
                                    ((TwiggsMoneyFlow)i).UpdateSeries(this.dataValues, twIndexValues);
                                }
                                else
                                {
                                    ((TwiggsMoneyFlow)i).UpdateSeries(null, null);
                                }
                            }
                            else if (i is UltimateOscillator)
                            {
                                // Highs and lows are extracted and passed after the closes.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Returns one array, which drives SetUltimateOscillatorData.
                                double[] uoValues = ((UltimateOscillator)i).GetUltimateOscillator(closeValues, highValues, lowValues);
                                if (uoValues != null)
                                {
                                    ((UltimateOscillator)i).SetUltimateOscillatorData(this.dataValues, uoValues);
                                }
                                else
                                {
                                    ((UltimateOscillator)i).SetUltimateOscillatorData(null, null);
                                }
                            }
                            else if (i is UltimateOscillatorSmoothed)
                            {
                                // Same inputs as the branch above, for the smoothed variant.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // CalculateValuesUOS produces the array and FinishValuesUOS
                                // displays it.
                                double[] uosValues = ((UltimateOscillatorSmoothed)i).CalculateValuesUOS(closeValues, highValues, lowValues);
                                if (uosValues != null)
                                {
                                    ((UltimateOscillatorSmoothed)i).FinishValuesUOS(this.dataValues, uosValues);
                                }
                                else
                                {
                                    ((UltimateOscillatorSmoothed)i).FinishValuesUOS(null, null);
                                }
                            }
                            else if (i is VerticalHorizontalFilter)
                            {
                                // Closes only; CalculateValuesVHF and FinishValuesVHF form the
                                // calculate-and-display pair.
                                double[] vhfValues = ((VerticalHorizontalFilter)i).CalculateValuesVHF(closeValues);
                                if (vhfValues != null)
                                {
                                    ((VerticalHorizontalFilter)i).FinishValuesVHF(this.dataValues, vhfValues);
                                }
                                else
                                {
                                    ((VerticalHorizontalFilter)i).FinishValuesVHF(null, null);
                                }
                            }
                            else if (i is VolumeOscillator)
                            {
                                // Three out arrays are filled from volumes by
                                // RecalculationHandler.
                                double[] maValues;
                                double[] signalValues;
                                double[] top;
                                // Volumes are the only input; no price column is used.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                ((VolumeOscillator)i).RecalculationHandler(volumeValues, out maValues, out signalValues, out top);
                                // Only the first output decides between the two calls. The else
                                // path still forwards the signal and top arrays with null
                                // x-coordinates, and a constant 1 is passed on both paths, as in
                                // the MACD branches.
                                if (maValues != null)
                                {
                                    ((VolumeOscillator)i).UpdateIndicatorOutput(this.dataValues, maValues, signalValues, top, 1);
                                }
                                else
                                {
                                    ((VolumeOscillator)i).UpdateIndicatorOutput(null, maValues, signalValues, top, 1);
                                }
                            }
                            else if (i is VolumeRateOfChange)
                            {
                                // Volumes only, with the result returned directly.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // CalculateComplete then receives the x-coordinates and the array,
                                // or two nulls.
                                double[] maValues = ((VolumeRateOfChange)i).Calculate(volumeValues);
                                if (maValues != null)
                                {
                                    ((VolumeRateOfChange)i).CalculateComplete(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((VolumeRateOfChange)i).CalculateComplete(null, null);
                                }
                            }
                            else if (i is VolumeStudy)
                            {
                                // Builds rising flags the same way as the Volume overlay branch,
                                // so this segment indicator receives identical inputs; its
                                // completion call takes x-coordinates, flags and volumes.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                // Volumes are read from this.loadedData, the same bars as the
                                // local array.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(this.loadedData);
                                double[] xValues = this.dataValues;
                                // One flag per bar, sized by the open column.
                                bool[] rising = new bool[openValues.Length];
                                for (int j = 0; j < openValues.Length; j++)
                                {
                                    // Strictly lower closes count as falling; equal closes and
                                    // opens mark the bar as rising.
                                    if (closeValues[j] < openValues[j])
                                    {
                                        rising[j] = false;
                                    }
                                    else
                                    {
                                        rising[j] = true;
                                    }
                                }
                                ((VolumeStudy)i).CalculateComplete(xValues, rising, volumeValues);
                            }
                            else if (i is WilliamsAccumulationDistribution)
                            {
                                // Highs, lows and volumes are extracted for this calculation.
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // Arguments are passed as close, high, low, volume.
                                double[] widValues = ((WilliamsAccumulationDistribution)i).CalculateValues(closeValues, highValues, lowValues, volumeValues);
                                if (widValues != null)
                                {
                                    ((WilliamsAccumulationDistribution)i).UpdatePointData(this.dataValues, widValues);
                                }
                                else
                                {
                                    ((WilliamsAccumulationDistribution)i).UpdatePointData(null, null);
                                }
                            }
                            else if (i is WilliamsPercentRange)
                            {
                                WilliamsPercentRange wpr = (WilliamsPercentRange)i;
                                int periodCount = wpr.PeriodCount;
                                // Starts as null so that a failed guard leaves it unset.
                                double[] wprValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // All three columns must reach the period, greater-or-equal, so
                                // with a period of 14, 14 bars pass. As in the parabolic branch
                                // there is no else, so a null result leads to no setter call.
                                if (periodCount > 0 && closeValues.Length >= periodCount &&
                                    highValues.Length >= periodCount && lowValues.Length >= periodCount)
                                {
                                    // The checked period is passed after the three columns.
                                    wprValues = wpr.CalculateIndicatorValues(closeValues, highValues, lowValues, periodCount);
                                }
                                if (wprValues != null)
                                {
                                    // UpdateIndicator receives the x-coordinates and the result.
                                    wpr.UpdateIndicator(this.dataValues, wprValues);
                                }
                            }
                            else if (i is WilliamsVariableAccumulationDistribution)
                            {
                                // All four price columns plus volumes are extracted here.
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // Arguments go in the order open, close, high, low, volume, which
                                // differs from the other volume-based calls.
                                double[] wvList = ((WilliamsVariableAccumulationDistribution)i).Calculate(openValues, closeValues, highValues, lowValues, volumeValues);
                                if (wvList != null)
                                {
                                    ((WilliamsVariableAccumulationDistribution)i).ShowData(this.dataValues, wvList);
                                }
                                else
                                {
                                    ((WilliamsVariableAccumulationDistribution)i).ShowData(null, null);
                                }
                            }
                            else if (i is ZValue)
                            {
                                // Closes only; ShowData receives the result or two nulls.
                                double[] zValues = ((ZValue)i).Calculate(closeValues);
                                if (zValues != null)
                                {
                                    ((ZValue)i).ShowData(this.dataValues, zValues);
                                }
                                else
                                {
                                    ((ZValue)i).ShowData(null, null);
                                }
                            }
                        }
                    }
                }
            }
            // The Appearance pass runs after the Data pass when both flags are set, and can also
            // run on its own. It does not depend on tempLoaded.
            if (updateFlags.HasFlag(IndicatorUpdateFlags.Appearance))
            {
                // Walks the same list again, in the same order, independently of what the Data
                // pass did.
                foreach (var i in indicators)
                {
                    if (i != null)
                    {
                        // OwnerChart is assigned again here, so an Appearance-only call also ties
                        // each indicator to this chart.
                        i.OwnerChart = this;
                        // Only indicators implementing ITextRenderingOptions take part; all others
                        // are skipped in this pass.
                        if (i is ITextRenderingOptions)
                        {
                            ITextRenderingOptions textOptions = (ITextRenderingOptions)i;
                            // The depth is read from the indicator and written straight back,
                            // which reapplies the current text rendering setting rather than
                            // changing it.
                            float depth = textOptions.GetTextRenderingOptions();
                            textOptions.SetTextRenderingOptions(depth);
                        }
                    }
                }
            }
            // Closes the update batch opened at the start, after both passes have run.
            this.LightningChart1.EndUpdate();
        }

    }
}
