namespace ElvaRo.WPF.Trader
{
    using System.Collections.Generic;

    using ElvaRo.WPF.Trader.Routines;
    using ElvaRo.WPF.Trader.TechnicalIndicators;

    public sealed partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Recomputes indicator series from the visible bars and/or re-applies text rendering
        /// settings, as selected by updateFlags. Redraws stay suspended from BeginUpdate to
        /// EndUpdate, so the chart repaints once after every indicator has changed instead of once
        /// per series.
        /// </summary>
        internal void AddIndicatorsAndCommitChanges(List<Indicator> indicators, IndicatorUpdateFlags updateFlags)
        {
            // Must be paired with the EndUpdate at the end of the method. An exception thrown by
            // any indicator computation below skips that call, because there is no try/finally.
            this.LightningChart1.BeginUpdate();

            // This flag is set here and is never cleared anywhere in this method.
            this.showVolume = true;
            // Data recomputation is independent of the Appearance pass below. Both run when both
            // flags are set, with data first, so text settings are applied to series that already
            // hold their new values.
            if (updateFlags.HasFlag(IndicatorUpdateFlags.Data))
            {
                // Without loaded OHLC data nothing is recomputed or cleared, and indicators keep
                // whatever series they had before.
                if (this.tempLoaded != null)
                {

                    // Every indicator works on the visible bars only, not the full data set. All
                    // result arrays are plotted against _viewXValues, so they are expected to line
                    // up with it one value per bar.
                    var dataValues = this.loadedData;
                    // Close values are extracted once and shared by every indicator in the loop.
                    // High, low, open and volume are extracted per indicator, only where that
                    // indicator uses them.
                    double[] closeValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(dataValues);
                    // Null entries in the list are skipped by both passes.
                    foreach (var i in indicators)
                    {
                        if (i != null)
                        {
                            // Each indicator is given a reference back to this chart before its
                            // data is set.
                            i.OwnerChart = this;
                            // The type tests form a single else-if chain, so an indicator matching
                            // an earlier branch never reaches a later one. A subclass must be
                            // tested before its base class for its own branch to run.
                            if (i is BollingerBand)
                            {
                                double[] bMean = null;
                                double[] bTop = null;
                                double[] bBottom = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                BollingerBand bollinger = (BollingerBand)i;
                                int periodCount = bollinger.PeriodCount;
                                // The computation runs only when the period is positive and there
                                // are at least as many closes as the period. For example, with a
                                // period of 20, 19 visible bars give no bands and the indicator is
                                // cleared.
                                if (periodCount > 0 && closeValues.Length >= periodCount) 
                                {
                                    bollinger.GetBollingerBands(closeValues, lowValues, highValues, bollinger.NumberOfStandardDeviations, periodCount, out bMean, out bTop, out bBottom);
                                }
                                // Only the mean is checked. The top and bottom arrays are passed
                                // on as returned.
                                if (bMean != null)
                                {
                                    bollinger.SetBollingerBandsData(this.dataValues, bMean, bTop, bBottom);
                                }
                                else
                                {
                                    bollinger.SetBollingerBandsData(null, null, null, null);
                                }
                            }
                            else if (i is DonchianChannels)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                DonchianChannels donchian = (DonchianChannels)i;
                                int periodCount = donchian.PeriodCount;
                                double[] middle = null;
                                double[] lower = null;
                                double[] upper = null;
                                // Both the high and low series must each have at least one full
                                // period.
                                if (periodCount > 0 && highValues.Length >= periodCount && lowValues.Length >= periodCount)
                                {
                                    donchian.GetDonchianCannels(highValues, lowValues, periodCount, out middle, out lower, out upper);
                                }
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                FractalChaosBands fractalBands = (FractalChaosBands)i;
                                double[] highBand = null;
                                double[] lowBand = null;
                                // No period guard is applied here, so any short-data handling is
                                // up to GetFractalChaosBands.
                                fractalBands.GetFractalChaosBands(highValues, lowValues, out highBand, out lowBand);

                                if (highBand != null && lowBand != null)
                                {
                                    // The same x values are passed once for the high band and once
                                    // for the low band.
                                    fractalBands.SetFractalChaosBandsData(this.dataValues, this.dataValues, highBand, lowBand);
                                }
                                else
                                {
                                    fractalBands.SetFractalChaosBandsData(null, null, null, null);
                                }
                            }
                            else if (i is HighLowBands)
                            {
                                double[] bMean = null;
                                double[] bTop = null;
                                double[] bBottom = null;
                                HighLowBands highLowBands = (HighLowBands)i;
                                highLowBands.GetHighLowBands(closeValues, out bMean, out bTop, out bBottom);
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] tenkan = null;
                                double[] kijun = null;
                                double[] chikou = null;
                                double[] senkouA = null;
                                double[] senkouB = null;
                                IchimokuCloud ichimoku = (IchimokuCloud)i;
                                ichimoku.GetIchimokuCloud(highValues, lowValues, out tenkan, out kijun, out chikou, out senkouA, out senkouB);
                                // When no senkouB line is returned, the close prices are plotted
                                // in its place. The other four lines are passed on even when null,
                                // so this indicator is never cleared the way the others are.
                                if (senkouB == null)
                                {
                                    senkouB = closeValues;
                                }
                                ichimoku.SetIchimokuCloudData(tenkan, kijun, chikou, senkouA, senkouB, this.dataValues);
                            }
                            else if (i is KeltnerChannels)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] bMean = null;
                                double[] bTop = null;
                                double[] bBottom = null;
                                KeltnerChannels keltner = (KeltnerChannels)i;
                                keltner.GetKeltnerChannels(closeValues, highValues, lowValues, out bMean, out bTop, out bBottom);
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                MedianPrice medianPrice = (MedianPrice)i;
                                double[] bMean = medianPrice.GetMedianPrice(highValues, lowValues);
                                if (bMean != null)
                                {
                                    medianPrice.SetMedianPriceData(this.dataValues, bMean);
                                }
                                else
                                {
                                    medianPrice.SetMedianPriceData(null, null);
                                }
                            }
                            else if (i is MovingAverage)
                            {
                                double[] maValues = null;
                                // VolumeWeightedMovingAverage must be tested inside the
                                // MovingAverage branch. The outer chain would otherwise route it
                                // to the plain moving average, which is the effect its is-test is
                                // checking for.
                                if (i is VolumeWeightedMovingAverage)
                                {
                                    double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                    maValues = ((VolumeWeightedMovingAverage)i).GetVolumeWeightedMovingAverage(closeValues, volumeValues, ((MovingAverage)i).PeriodCount);
                                }
                                else
                                {
                                    maValues = ((MovingAverage)i).GetMovingAverage(closeValues, ((MovingAverage)i).PeriodCount);
                                }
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
                                double[] envelopeMean;
                                double[] envelopeTop;
                                double[] envelopeBottom;
                                MovingAverageEnvelopes envelopes = (MovingAverageEnvelopes)i;
                                envelopes.GetMovingAverageEnvelopes(closeValues, out envelopeMean, out envelopeTop, out envelopeBottom);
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                ParabolicSAR sar = (ParabolicSAR)i;
                                double[] sarValues = sar.GetParabolicSAR(highValues, lowValues);
                                // When no SAR values are returned, the previous series is left in
                                // place rather than cleared.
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
                                primeBands.GetPrimeNumberBands(closeValues, out top, out bottom);
                                if (top != null && bottom != null)
                                {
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
                                errorBands.GetStandardErrorBands(closeValues, out bMean, out bTop, out bBottom);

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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] middle = null;
                                double[] upper = null;
                                double[] lower = null;
                                StollerAverageRangeChannel stoller = (StollerAverageRangeChannel)i;
                                stoller.GetStollerAverageRangeChannel(closeValues, highValues, lowValues, out middle, out upper, out lower);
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] superTrendValues;
                                double[] superTrendLevels;

                                ((SuperTrend)i).GetSuperTrend(closeValues, highValues, lowValues, ((SuperTrend)i).PeriodCount, out superTrendValues, out superTrendLevels);
                                // Only the trend values are checked. The levels array may be
                                // passed on as null.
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                TypicalPrice ttype = (TypicalPrice)i;
                                double[] typicalValues = ttype.GetTypicalPrice(highValues, lowValues, closeValues);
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                WeightedClose weightedClose = (WeightedClose)i;
                                double[] weightedValues = weightedClose.GetWeightedClose(highValues, lowValues, closeValues);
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
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(this.loadedData);
                                double[] xValues = this.dataValues;
                                // One flag per bar, with the open and close arrays assumed to have
                                // the same length. A bar counts as rising when the close is
                                // greater than or equal to the open, so unchanged bars are drawn
                                // as rising.
                                bool[] rising = new bool[openValues.Length];
                                for (int j = 0; j < openValues.Length; j++)
                                {
                                    if (closeValues[j] < openValues[j])
                                    {
                                        rising[j] = false;
                                    }
                                    else
                                    {
                                        rising[j] = true;
                                    }
                                }
                                ((Volume)i).SetVolumeData(xValues, rising, volumeValues);
                            }
                        }
                        // This is a separate if, not part of the else-if chain above. It is not
                        // guarded by the null check, but an is-test on a null reference is simply
                        // false. Any indicator that matched a branch above and is also a
                        // SegmentIndicator is evaluated again here.
                        if (i is SegmentIndicator)
                        {
                            if (i is AccumulationDistribution)
                            {
                                double[] adValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                adValues = ((AccumulationDistribution)i).GetAccumulationDistribution(closeValues, highValues, lowValues, volumeValues);
                                if (adValues != null)
                                {
                                    ((AccumulationDistribution)i).SetAccumulationDistributionData(this.dataValues, adValues);
                                }
                                else
                                {
                                    ((AccumulationDistribution)i).SetAccumulationDistributionData(null, null);
                                }
                            }
                            else if (i is AccumulativeSwingIndex)
                            {
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] asiValues = ((AccumulativeSwingIndex)i).GetAccumulativeSwingIndex(openValues, highValues, lowValues, closeValues);
                                if (asiValues != null)
                                {
                                    ((AccumulativeSwingIndex)i).SetAccumulativeSwingIndexData(this.dataValues, asiValues);
                                }
                                else
                                {
                                    ((AccumulativeSwingIndex)i).SetAccumulativeSwingIndexData(null, null);
                                }
                            }
                            else if (i is Aroon)
                            {
                                int periodCount = ((Aroon)i).PeriodCount;
                                double[] up;
                                double[] down;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                ((Aroon)i).GetAroon(highValues, lowValues, periodCount, out up, out down);
                                if (up != null && down != null)
                                {
                                    ((Aroon)i).SetAroonData(this.dataValues, up, down);
                                }
                                else
                                {
                                    ((Aroon)i).SetAroonData(null, null, null);
                                }
                            }
                            else if (i is AroonOscillator)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] aroonValues = ((AroonOscillator)i).GetAroonOscillator(highValues, lowValues);
                                if (aroonValues != null)
                                {
                                    ((AroonOscillator)i).SetAroonOscillatorData(this.dataValues, aroonValues);
                                }
                                else
                                {
                                    ((AroonOscillator)i).SetAroonOscillatorData(null, null);
                                }
                            }
                            else if (i is AverageDirectionalIndex)
                            {
                                int periodCount = ((AverageDirectionalIndex)i).PeriodCount;
                                double[] top = null;
                                double[] middle = null;
                                double[] bottom = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // This uses a strict comparison: the number of closes must exceed
                                // the period. For example, a period of 14 needs at least 15 bars.
                                // Several branches below follow the same rule, while Bollinger,
                                // Donchian, RateOfChange and WilliamsPercentRange accept a count
                                // equal to the period.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    ((AverageDirectionalIndex)i).GetAverageDirectionalIndex(closeValues, highValues, lowValues, periodCount, out top, out middle, out bottom);
                                }
                                // Only the top line decides whether the indicator is set or
                                // cleared.
                                if (top != null)
                                {
                                    ((AverageDirectionalIndex)i).SetAverageDirectionalIndexData(this.dataValues, top, middle, bottom);
                                }
                                else
                                {
                                    ((AverageDirectionalIndex)i).SetAverageDirectionalIndexData(null, null, null, null);
                                }
                            }
                            else if (i is AverageTrueRange)
                            {
                                int periodCount = ((AverageTrueRange)i).PeriodCount;
                                double[] maValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    maValues = ((AverageTrueRange)i).GetAverageTrueRange(closeValues, highValues, lowValues, periodCount);
                                }
                                if (maValues != null)
                                {
                                    ((AverageTrueRange)i).SetAverageTrueRangeData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((AverageTrueRange)i).SetAverageTrueRangeData(null, null);
                                }
                            }
                            else if (i is AwesomeOscillator)
                            {
                                double[] aoValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // Only checks that both periods are positive. There is no check
                                // against the number of bars.
                                if (((AwesomeOscillator)i).PeriodCountShort > 0 && ((AwesomeOscillator)i).PeriodCountLong > 0)
                                {
                                    aoValues = ((AwesomeOscillator)i).GetAwesomeOscillator(highValues, lowValues);
                                }
                                if (aoValues != null)
                                {
                                    ((AwesomeOscillator)i).SetAwesomeOscillatorData(this.dataValues, aoValues);
                                }
                                else
                                {
                                    ((AwesomeOscillator)i).SetAwesomeOscillatorData(null, null);
                                }
                            }
                            else if (i is BalanceOfPower)
                            {
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] bopValues = ((BalanceOfPower)i).GetBalanceOfPower(openValues, highValues, lowValues, closeValues);
                                if (bopValues != null)
                                {
                                    ((BalanceOfPower)i).SetBalanceOfPowerData(this.dataValues, bopValues);
                                }
                                else
                                {
                                    ((BalanceOfPower)i).SetBalanceOfPowerData(null, null);
                                }
                            }
                            else if (i is CenterOfGravity)
                            {
                                double[] top;
                                double[] bottom;
                                ((CenterOfGravity)i).GetCenterOfGravity(closeValues, out top, out bottom);
                                if (top != null && bottom != null)
                                {
                                    ((CenterOfGravity)i).SetCenterOfGravityData(this.dataValues, top, bottom);
                                }
                                else
                                {
                                    ((CenterOfGravity)i).SetCenterOfGravityData(null, null, null);
                                }
                            }
                            else if (i is ChaikinMoneyFlow)
                            {
                                double[] cmfValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                if (((ChaikinMoneyFlow)i).PeriodCount > 0 && closeValues.Length > ((ChaikinMoneyFlow)i).PeriodCount)
                                {
                                    cmfValues = ((ChaikinMoneyFlow)i).GetChaikinMoneyFlow(closeValues, highValues, lowValues, volumeValues, ((ChaikinMoneyFlow)i).PeriodCount);
                                }
                                if (cmfValues != null)
                                {
                                    ((ChaikinMoneyFlow)i).SetChaikinMoneyFlowData(this.dataValues, cmfValues);
                                }
                                else
                                {
                                    ((ChaikinMoneyFlow)i).SetChaikinMoneyFlowData(null, null);
                                }
                            }
                            else if (i is ChaikinOscillator)
                            {
                                double[] cOscillator = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                // The bar count is checked only against the slow period.
                                if (((ChaikinOscillator)i).FastPeriodCount > 0 && ((ChaikinOscillator)i).SlowPeriodCount > 0 &&
                                    closeValues.Length > ((ChaikinOscillator)i).SlowPeriodCount)
                                {
                                    cOscillator = ((ChaikinOscillator)i).GetChaikinOscillator(closeValues, highValues, lowValues, volumeValues, ((ChaikinOscillator)i).FastPeriodCount, ((ChaikinOscillator)i).SlowPeriodCount);
                                }
                                if (cOscillator != null)
                                {
                                    ((ChaikinOscillator)i).SetChaikinOscillatorData(this.dataValues, cOscillator);
                                }
                                else
                                {
                                    ((ChaikinOscillator)i).SetChaikinOscillatorData(null, null);
                                }
                            }
                            else if (i is ChaikinVolatility)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] cVolatility = ((ChaikinVolatility)i).GetChaikinVolatility(highValues, lowValues);
                                if (cVolatility != null)
                                {
                                    ((ChaikinVolatility)i).SetChaikinVolatilityData(this.dataValues, cVolatility);
                                }
                                else
                                {
                                    ((ChaikinVolatility)i).SetChaikinVolatilityData(null, null);
                                }
                            }
                            else if (i is ChandeForecastOscillator)
                            {
                                double[] maValues = ((ChandeForecastOscillator)i).GetChandeForecastOscillator(closeValues);
                                if (maValues != null)
                                {
                                    ((ChandeForecastOscillator)i).SetChandeForecastOscillatorData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((ChandeForecastOscillator)i).SetChandeForecastOscillatorData(null, null);
                                }
                            }
                            else if (i is ChandeMomentumOscillator)
                            {
                                double[] maValues = ((ChandeMomentumOscillator)i).GetMomentumOscillator(closeValues, ((ChandeMomentumOscillator)i).PeriodCount);
                                if (maValues != null)
                                {
                                    ((ChandeMomentumOscillator)i).SetChandeMomentumOscillatorData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((ChandeMomentumOscillator)i).SetChandeMomentumOscillatorData(null, null);
                                }
                            }
                            else if (i is CommodityChannelIndex)
                            {
                                double[] aPriceValues = null;
                                CommodityChannelIndex comm = (CommodityChannelIndex)i;
                                int periodCount = comm.PeriodCount;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    aPriceValues = comm.GetCommodityChannelIndex(closeValues, highValues, lowValues, periodCount);
                                }
                                if (aPriceValues != null)
                                {
                                    comm.SetCommodityChannelIndexData(this.dataValues, aPriceValues);
                                }
                                else
                                {
                                    comm.SetCommodityChannelIndexData(null, null);
                                }
                            }
                            else if (i is CoppockCurve)
                            {
                                CoppockCurve com = (CoppockCurve)i;
                                double[] maValues = com.GetCoppockCurve(closeValues);
                                if (maValues != null)
                                {
                                    com.SetCoppockCurveData(this.dataValues, maValues);
                                }
                                else
                                {
                                    com.SetCoppockCurveData(null, null);
                                }
                            }
                            else if (i is CorrelationCoefficient)
                            {
                                // Close values for the comparison symbol come from a separate
                                // lookup, and their alignment with the visible bars is left to the
                                // correlation routine.
                                double[] compareValues = GetCloseValuesForSignal(((CorrelationCoefficient)i).SymbolToCompare);
                                double[] maValues = ((CorrelationCoefficient)i).GetCorrelationCoefficient(closeValues, compareValues);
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] eomValues = ((EaseOfMovement)i).GetEaseOfMovement(highValues, lowValues, volumeValues);
                                if (eomValues != null)
                                {
                                    ((EaseOfMovement)i).SetEaseOfMovementData(this.dataValues, eomValues);
                                }
                                else
                                {
                                    ((EaseOfMovement)i).SetEaseOfMovementData(null, null);
                                }
                            }
                            else if (i is EhlerFisherTransform)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] fTransform;
                                double[] trigger;
                                ((EhlerFisherTransform)i).GetEhlerFisherTransform(highValues, lowValues, out fTransform, out trigger);
                                if (fTransform != null && trigger != null)
                                {
                                    ((EhlerFisherTransform)i).SetEhlerFisherTransformData(this.dataValues, fTransform, trigger);
                                }
                                else
                                {
                                    ((EhlerFisherTransform)i).SetEhlerFisherTransformData(null, null, null);
                                }
                            }
                            else if (i is ElderRayIndex)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] bullPower;
                                double[] bearPower;
                                ((ElderRayIndex)i).GetElderRayIndex(closeValues, highValues, lowValues, out bullPower, out bearPower);
                                // This uses OR: the data is set when at least one of the two lines
                                // exists, so a null line can be passed to SetElderRayIndexData.
                                if (bullPower != null || bearPower != null)
                                {
                                    ((ElderRayIndex)i).SetElderRayIndexData(this.dataValues, bullPower, bearPower);
                                }
                                else
                                {
                                    ((ElderRayIndex)i).SetElderRayIndexData(null, null, null);
                                }
                            }
                            else if (i is EldersForceIndex)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] forceValues = ((EldersForceIndex)i).GetEldersForceIndex(closeValues, volumeValues, ((EldersForceIndex)i).PeriodCount);
                                if (forceValues != null)
                                {
                                    ((EldersForceIndex)i).SetEldersForceIndexData(this.dataValues, forceValues);
                                }
                                else
                                {
                                    ((EldersForceIndex)i).SetEldersForceIndexData(null, null);
                                }
                            }
                            else if (i is ElderThermometerCustom)
                            {
                                double[] us;
                                double[] ds;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((ElderThermometerCustom)i).GetElderThermometerIndex(highValues, lowValues, out us, out ds);
                                // The non-short-circuit & gives the same result as && here, since
                                // both operands are plain null tests.
                                if (us != null & ds != null)
                                {
                                    ((ElderThermometerCustom)i).SetElderThermometerIndexData(this.dataValues, us, ds);
                                }
                                else
                                {
                                    ((ElderThermometerCustom)i).SetElderThermometerIndexData(null, null, null);
                                }
                            }
                            else if (i is FractalChaosOscillator)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] fcOscillator = ((FractalChaosOscillator)i).GetFractalChaosOscillator(highValues, lowValues);
                                if (fcOscillator != null)
                                {
                                    ((FractalChaosOscillator)i).SetFractalChaosOscillatorData(this.dataValues, fcOscillator);
                                }
                                else
                                {
                                    ((FractalChaosOscillator)i).SetFractalChaosOscillatorData(null, null);
                                }
                            }
                            else if (i is GopalakrishnanRangeIndex)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] griValues = ((GopalakrishnanRangeIndex)i).GetGopalakrishnanRangeIndex(highValues, lowValues);
                                if (griValues != null)
                                {
                                    ((GopalakrishnanRangeIndex)i).SetGopalakrishnanRangeIndexData(this.dataValues, griValues);
                                }
                                else
                                {
                                    ((GopalakrishnanRangeIndex)i).SetGopalakrishnanRangeIndexData(null, null);
                                }
                            }
                            else if (i is HighMinusLow)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] hmlValues = ((HighMinusLow)i).GetHighMinusLow(highValues, lowValues);
                                if (hmlValues != null)
                                {
                                    ((HighMinusLow)i).SetHighMinusLowData(this.dataValues, hmlValues);
                                }
                                else
                                {
                                    ((HighMinusLow)i).SetHighMinusLowData(null, null);
                                }
                            }
                            else if (i is HistoricalVolatilityIndex)
                            {
                                double[] hvIndexValues = ((HistoricalVolatilityIndex)i).GetHistoricalVolatilityIndex(closeValues);
                                if (hvIndexValues != null)
                                {
                                    ((HistoricalVolatilityIndex)i).SetHistoricalVolatilityIndexData(this.dataValues, hvIndexValues);
                                }
                                else
                                {
                                    ((HistoricalVolatilityIndex)i).SetHistoricalVolatilityIndexData(null, null);
                                }
                            }
                            else if (i is IntradayMomentumIndex)
                            {
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] imiValues = ((IntradayMomentumIndex)i).GetIntradayMomentumIndex(openValues, closeValues);
                                if (imiValues != null)
                                {
                                    ((IntradayMomentumIndex)i).SetIntradayMomentumIndexData(this.dataValues, imiValues);
                                }
                                else
                                {
                                    ((IntradayMomentumIndex)i).SetIntradayMomentumIndexData(null, null);
                                }
                            }
                            else if (i is KlingerVolumeOscillator)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] kVolumeOscillator;
                                double[] kvoSignal;
                                double[] kvoHistogram;
                                ((KlingerVolumeOscillator)i).GetKlingerVolumeOscillator(closeValues, highValues, lowValues, volumeValues, out kVolumeOscillator, out kvoSignal, out kvoHistogram);
                                // The signal and histogram arrays are passed on unchecked. The
                                // trailing 1 is the same width value passed by the other
                                // multi-line oscillators.
                                if (kVolumeOscillator != null)
                                {
                                    ((KlingerVolumeOscillator)i).SetKlingerVolumeOscillatorData(this.dataValues, kVolumeOscillator, kvoSignal, kvoHistogram, 1);
                                }
                                else
                                {
                                    ((KlingerVolumeOscillator)i).SetKlingerVolumeOscillatorData(null, null, null, null, 1);
                                }
                            }
                            else if (i is Kurtosis)
                            {
                                double[] kTosis = ((Kurtosis)i).GetKurtosis(closeValues);
                                if (kTosis != null)
                                {
                                    ((Kurtosis)i).SetKurtosisData(this.dataValues, kTosis);
                                }
                                else
                                {
                                    ((Kurtosis)i).SetKurtosisData(null, null);
                                }
                            }
                            else if (i is LinearRegression)
                            {
                                double[] lrValues = null;
                                double[] ds;
                                double[] us;
                                double[] rsquared;
                                ((LinearRegression)i).GetLinearRegression(closeValues, out lrValues, out ds, out us, out rsquared);
                                // Three series are fed together: the indicator itself receives the
                                // r-squared values, rsquaredSeries receives the regression line,
                                // and DeviationSeries receives the lower and upper bands. Stack
                                // order and visibility are copied from the parent so the companion
                                // series follow it.
                                if (lrValues != null)
                                {
                                    ((LinearRegression)i).rsquaredSeries.StackOrderNumeric = ((LinearRegression)i).StackOrderNumeric;
                                    ((LinearRegression)i).DeviationSeries.StackOrderNumeric = ((LinearRegression)i).StackOrderNumeric;
                                    ((LinearRegression)i).rsquaredSeries.Visibility = ((LinearRegression)i).Visibility;
                                    ((LinearRegression)i).DeviationSeries.Visibility = ((LinearRegression)i).Visibility;
                                    ((LinearRegression)i).SetLinearRegressionData(this.dataValues, rsquared);
                                    ((LinearRegression)i).rsquaredSeries.SetLinearRegressionRsquaredData(this.dataValues, lrValues);
                                    ((LinearRegression)i).DeviationSeries.SetLinearRegressionDeviationData(this.dataValues, ds, us);
                                }
                                else
                                {
                                    ((LinearRegression)i).rsquaredSeries.StackOrderNumeric = 0;
                                    ((LinearRegression)i).DeviationSeries.StackOrderNumeric = 0;
                                    ((LinearRegression)i).rsquaredSeries.Visibility = 0;
                                    ((LinearRegression)i).DeviationSeries.Visibility = 0;
                                    ((LinearRegression)i).SetLinearRegressionData(null, null);
                                    ((LinearRegression)i).rsquaredSeries.SetLinearRegressionRsquaredData(null, null);
                                    ((LinearRegression)i).DeviationSeries.SetLinearRegressionDeviationData(null, null, null);
                                }
                            }
                            else if (i is MarketFacilitationIndex)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] mfiValues;
                                int[] mfiCategories;
                                ((MarketFacilitationIndex)i).GetMarketFacilitationIndex(highValues, lowValues, volumeValues, out mfiValues, out mfiCategories);
                                if (mfiValues != null && mfiCategories != null)
                                {
                                    ((MarketFacilitationIndex)i).SetMarketFacilitationIndexData(this.dataValues, mfiCategories, mfiValues);
                                }
                                else
                                {
                                    ((MarketFacilitationIndex)i).SetMarketFacilitationIndexData(null, null, null);
                                }
                            }
                            else if (i is MassIndex)
                            {
                                int periodCount = ((MassIndex)i).PeriodCount;
                                double[] maValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                // The check is made on the high series, because this indicator
                                // does not use close prices.
                                if (periodCount > 0 && highValues.Length > periodCount)
                                {
                                    maValues = ((MassIndex)i).GetMassIndex(highValues, lowValues, periodCount);
                                }
                                if (maValues != null)
                                {
                                    ((MassIndex)i).SetMassIndexData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((MassIndex)i).SetMassIndexData(null, null);
                                }
                            }
                            else if (i is MomentumOscillator)
                            {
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
                                MoneyFlowIndex mIndex = (MoneyFlowIndex)i;
                                int periodCount = mIndex.PeriodCount;
                                double[] maValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    maValues = mIndex.GetMoneyFlowIndex(closeValues, highValues, lowValues, volumeValues, periodCount);
                                }
                                if (maValues != null)
                                {
                                    mIndex.SetMoneyFlowIndexData(this.dataValues, maValues);
                                }
                                else
                                {
                                    mIndex.SetMoneyFlowIndexData(null, null);
                                }
                            }
                            else if (i is MovingAverageConvergenceDivergence)
                            {
                                int longPeriod = ((MovingAverageConvergenceDivergence)i).LongPeriodCount;
                                int shortPeriod = ((MovingAverageConvergenceDivergence)i).ShortPeriodCount;
                                int signalPeriod = ((MovingAverageConvergenceDivergence)i).SignalPeriodCount;
                                double[] macdValues = null;
                                double[] signalValues = null;
                                double[] histogramValues = null;
                                bool anyResults = false;

                                if (longPeriod > 0 && shortPeriod > 0 && signalPeriod > 0)
                                {
                                    anyResults = ((MovingAverageConvergenceDivergence)i).GetMovingAverageConvergenceDivergence(closeValues, longPeriod, shortPeriod, signalPeriod, out macdValues, out signalValues, out histogramValues);
                                }
                                // Requires a success result and a non-empty MACD series. An empty
                                // array counts the same as no result.
                                if (anyResults && macdValues != null && macdValues.Length > 0)
                                {
                                    ((MovingAverageConvergenceDivergence)i).SetMovingAverageConvergenceDivergenceData(this.dataValues, macdValues, signalValues, histogramValues, 1);
                                }
                                else
                                {
                                    ((MovingAverageConvergenceDivergence)i).SetMovingAverageConvergenceDivergenceData(null, macdValues, signalValues, histogramValues, 1);
                                }
                            }
                            else if (i is MovingAverageConvergenceDivergenceCustom)
                            {
                                double[] macdValues = null;
                                double[] signalValues = null;
                                double[] histogramValues = null;
                                MovingAverageConvergenceDivergenceCustom macdCustom = (MovingAverageConvergenceDivergenceCustom)i;
                                if (macdCustom.GetMovingAverageConvergenceDivergenceCustom(closeValues, out macdValues, out signalValues, out histogramValues) && macdValues != null && macdValues.Length > 0)
                                {
                                    macdCustom.SetMovingAverageConvergenceDivergenceCustomData(this.dataValues, macdValues, signalValues, histogramValues, 1);
                                }
                                else
                                {
                                    macdCustom.SetMovingAverageConvergenceDivergenceCustomData(null, macdValues, signalValues, histogramValues, 1);
                                }
                            }
                            else if (i is NegativeVolumeIndex)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] nviValues = ((NegativeVolumeIndex)i).GetNegativeVolumeIndex(closeValues, volumeValues);
                                if (nviValues != null)
                                {
                                    ((NegativeVolumeIndex)i).SetNegativeVolumeIndexData(this.dataValues, nviValues);
                                }
                                else
                                {
                                    ((NegativeVolumeIndex)i).SetNegativeVolumeIndexData(null, null);
                                }
                            }
                            else if (i is OnBalanceVolume)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] obvValues = ((OnBalanceVolume)i).GetOnBalanceVolume(closeValues, volumeValues);
                                if (obvValues != null)
                                {
                                    ((OnBalanceVolume)i).SetOnBalanceVolumeData(this.dataValues, obvValues);
                                }
                                else
                                {
                                    ((OnBalanceVolume)i).SetOnBalanceVolumeData(null, null);
                                }
                            }
                            else if (i is OpenInterest)
                            {
                                OhlcData[] dataValuesToUse = null;
                                double[] xValuesToUse = null;

                                // Tick data with open-interest x values is used only for a
                                // standard tick stream drawn as candles or bars. Otherwise the
                                // visible OHLC bars are used. If neither is available, both inputs
                                // stay null.
                                if (this.hasUnlistedBars && this.historicalBars != null
                                    && (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars))
                                {
                                    dataValuesToUse = this.historicalBars;
                                    xValuesToUse = this.historicalValues;
                                }
                                else if (this.loadedData != null)
                                {
                                    dataValuesToUse = this.loadedData;
                                    xValuesToUse = this.dataValues;
                                }
                                // This is called even when no data source was chosen, so the
                                // open-interest helper can receive null.
                                double[] openInterestValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(dataValuesToUse);
                                ((OpenInterest)i).SetOpenInterestData(xValuesToUse, openInterestValues, (float)((OpenInterest)i).LineWidth);
                            }
                            else if (i is PercentagePriceOscillator)
                            {
                                int longPeriod = ((PercentagePriceOscillator)i).LongPeriodCount;
                                int shortPeriod = ((PercentagePriceOscillator)i).ShortPeriodCount;
                                int signal = ((PercentagePriceOscillator)i).SignalPeriodCount;
                                double[] ppoValues = null;
                                double[] ppoSignal = null;
                                double[] ppoHistogram = null;
                                bool anyResults = false;

                                if (longPeriod > 0 && shortPeriod > 0 && signal > 0)
                                {
                                    anyResults = ((PercentagePriceOscillator)i).GetPercentagePriceOscillator(closeValues, longPeriod, shortPeriod, signal, out ppoValues, out ppoSignal, out ppoHistogram);
                                }
                                if (anyResults && ppoValues != null && ppoValues.Length > 0)
                                {
                                    // The line width is fixed at one pixel here.
                                    float width = 1f;
                                    ((PercentagePriceOscillator)i).SetPercentagePriceOscillatorData(this.dataValues, ppoValues, ppoSignal, ppoHistogram, width);
                                }
                                else
                                {
                                    ((PercentagePriceOscillator)i).SetPercentagePriceOscillatorData(null, ppoValues, ppoSignal, ppoHistogram, 1);
                                }
                            }
                            else if (i is PerformanceIndex)
                            {
                                double[] pIndex = ((PerformanceIndex)i).GetPerformanceIndex(closeValues);
                                if (pIndex != null)
                                {
                                    ((PerformanceIndex)i).SetPerformanceIndexData(this.dataValues, pIndex);
                                }
                                else
                                {
                                    ((PerformanceIndex)i).SetPerformanceIndexData(null, null);
                                }
                            }
                            else if (i is PositiveVolumeIndex)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] pviValues = ((PositiveVolumeIndex)i).GetPositiveVolumeIndex(closeValues, volumeValues);
                                if (pviValues != null)
                                {
                                    ((PositiveVolumeIndex)i).SetPositiveVolumeIndexData(this.dataValues, pviValues);
                                }
                                else
                                {
                                    ((PositiveVolumeIndex)i).SetPositiveVolumeIndexData(null, null);
                                }
                            }
                            else if (i is PrettyGoodOscillator)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] pgoValues = ((PrettyGoodOscillator)i).GetPrettyGoodOscillator(closeValues, highValues, lowValues);
                                if (pgoValues != null)
                                {
                                    ((PrettyGoodOscillator)i).SetPrettyGoodOscillatorData(this.dataValues, pgoValues);
                                }
                                else
                                {
                                    ((PrettyGoodOscillator)i).SetPrettyGoodOscillatorData(null, null);
                                }
                            }
                            else if (i is PriceVolumeTrend)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] pvtValues = ((PriceVolumeTrend)i).GetPriceVolumeTrend(closeValues, volumeValues);
                                if (pvtValues != null)
                                {
                                    ((PriceVolumeTrend)i).SetPriceVolumeTrendData(this.dataValues, pvtValues);
                                }
                                else
                                {
                                    ((PriceVolumeTrend)i).SetPriceVolumeTrendData(null, null);
                                }
                            }
                            else if (i is PrimeNumberOscillator)
                            {
                                double[] pnoValues = ((PrimeNumberOscillator)i).GetPrimeNumberOscillator(closeValues);
                                if (pnoValues != null)
                                {
                                    ((PrimeNumberOscillator)i).SetPrimeNumberOscillatorData(this.dataValues, pnoValues);
                                }
                                else
                                {
                                    ((PrimeNumberOscillator)i).SetPrimeNumberOscillatorData(null, null);
                                }
                            }
                            else if (i is QStick)
                            {
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] qstickValues = ((QStick)i).GetQStick(openValues, closeValues);
                                if (qstickValues != null)
                                {
                                    ((QStick)i).SetQStickData(this.dataValues, qstickValues);
                                }
                                else
                                {
                                    ((QStick)i).SetQStickData(null, null);
                                }
                            }
                            else if (i is RainbowOscillator)
                            {
                                double[] up;
                                double[] middle;
                                double[] down;
                                ((RainbowOscillator)i).GetRainbowOscillator(closeValues, out up, out middle, out down);
                                if (up != null && middle != null && down != null)
                                {
                                    ((RainbowOscillator)i).SetRainbowOscillatorData(this.dataValues, up, middle, down);
                                }
                                else
                                {
                                    ((RainbowOscillator)i).SetRainbowOscillatorData(null, null, null, null);
                                }
                            }
                            else if (i is RandomWalkIndex)
                            {

                                double[] up;
                                double[] down;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((RandomWalkIndex)i).GetRandomWalkIndex(closeValues, highValues, lowValues, out up, out down);
                                if (up != null && down != null)
                                {
                                    ((RandomWalkIndex)i).SetRandomWalkIndexData(this.dataValues, up, down);
                                }
                                else
                                {
                                    ((RandomWalkIndex)i).SetRandomWalkIndexData(null, null, null);
                                }
                            }
                            else if (i is RangeActionVerificationIndex)
                            {
                                double[] raviValues = ((RangeActionVerificationIndex)i).GetRangeActionVerificationIndex(closeValues);
                                if (raviValues != null)
                                {
                                    ((RangeActionVerificationIndex)i).SetRangeActionVerificationIndexData(this.dataValues, raviValues);
                                }
                                else
                                {
                                    ((RangeActionVerificationIndex)i).SetRangeActionVerificationIndexData(null, null);
                                }
                            }
                            else if (i is RateOfChange)
                            {
                                RateOfChange rRate = (RateOfChange)i;
                                int periodCount = rRate.PeriodCount;
                                double[] maValues = null;
                                // The same inclusive rule as Bollinger: for example, a period of
                                // 10 is computed once 10 closes are visible.
                                if (periodCount > 0 && closeValues.Length >= periodCount)
                                {
                                    maValues = rRate.GetRateOfChange(closeValues, periodCount);
                                }
                                if (maValues != null)
                                {
                                    rRate.SetRateOfChangeData(this.dataValues, maValues);
                                }
                                else
                                {

                                    rRate.SetRateOfChangeData(null, null);
                                }
                            }
                            else if (i is RelativeStrengthIndex)
                            {
                                RelativeStrengthIndex rsi = (RelativeStrengthIndex)i;
                                int periodCount = rsi.PeriodCount;
                                double[] rsiValues = null;
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    rsiValues = rsi.GetRelativeStrengthIndex(closeValues, periodCount);
                                }
                                if (rsiValues != null)
                                {
                                    rsi.SetRelativeStrengthIndexData(this.dataValues, rsiValues);
                                }
                                else
                                {
                                    rsi.SetRelativeStrengthIndexData(null, null);
                                }
                            }
                            else if (i is SchaffTrendCycle)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] stcValues = ((SchaffTrendCycle)i).GetSchaffTrendCycle(closeValues, highValues, lowValues);
                                if (stcValues != null)
                                {
                                    ((SchaffTrendCycle)i).SetSchaffTrendCycleData(this.dataValues, stcValues);
                                }
                                else
                                {
                                    ((SchaffTrendCycle)i).SetSchaffTrendCycleData(null, null);
                                }
                            }
                            else if (i is SchaffTrendCycleSignal)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] stcsValues = ((SchaffTrendCycleSignal)i).GetSchaffTrendCycleSignal(closeValues, highValues, lowValues);
                                if (stcsValues != null)
                                {
                                    ((SchaffTrendCycleSignal)i).SetSchaffTrendCycleSignalData(this.dataValues, stcsValues);
                                }
                                else
                                {
                                    ((SchaffTrendCycleSignal)i).SetSchaffTrendCycleSignalData(null, null);
                                }
                            }
                            else if (i is Skewness)
                            {
                                double[] skewValues = ((Skewness)i).GetSkewness(closeValues);
                                if (skewValues != null)
                                {
                                    ((Skewness)i).SetSkewnessData(this.dataValues, skewValues);
                                }
                                else
                                {
                                    ((Skewness)i).SetSkewnessData(null, null);
                                }
                            }
                            else if (i is SQNTrend)
                            {
                                double[] sqnValues = ((SQNTrend)i).GetSQNTrend(closeValues);
                                if (sqnValues != null)
                                {
                                    ((SQNTrend)i).SetSQNTrendData(this.dataValues, sqnValues);
                                }
                                else
                                {
                                    ((SQNTrend)i).SetSQNTrendData(null, null);
                                }
                            }
                            else if (i is StandardDeviation)
                            {
                                StandardDeviation stdDev = (StandardDeviation)i;
                                int periodCount = stdDev.PeriodCount;
                                // When the period is longer than the visible data, the series is
                                // cleared before any averaging is done.
                                if (periodCount > closeValues.Length)
                                {
                                    stdDev.SetStandardDeviationData(null, null);
                                }
                                else
                                {
                                    // The closes are averaged first, using the indicator's
                                    // moving-average type, and the deviation is then computed from
                                    // that averaged series rather than from the raw closes.
                                    double[] averaged = TechnicalAnalysisRoutines.CalculateTechnicalIndicator(closeValues, periodCount, stdDev.MovingAverageType, null);
                                    double[] stdDevValues = null;
                                    // The averaged series must be longer than the period. For
                                    // example, with a period of 20, an averaged array of 20 values
                                    // leaves the indicator cleared.
                                    if (periodCount > 0 && averaged.Length > periodCount)
                                    {
                                        stdDevValues = stdDev.GetStandardDeviation(averaged, periodCount);
                                    }
                                    if (stdDevValues != null)
                                    {
                                        stdDev.SetStandardDeviationData(this.dataValues, stdDevValues);
                                    }
                                    else
                                    {
                                        stdDev.SetStandardDeviationData(null, null);
                                    }
                                }
                            }
                            else if (i is StandardError)
                            {
                                double[] errorValues = ((StandardError)i).GetStandardError(closeValues);
                                if (errorValues != null)
                                {
                                    ((StandardError)i).SetStandardErrorData(this.dataValues, errorValues);
                                }
                                else
                                {
                                    ((StandardError)i).SetStandardErrorData(null, null);
                                }
                            }
                            else if (i is StochasticMomentumIndex)
                            {
                                double[] sMomentum;
                                double[] smiSignal;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((StochasticMomentumIndex)i).GetStochasticMomentumIndex(closeValues, highValues, lowValues, out sMomentum, out smiSignal);
                                if (sMomentum != null && smiSignal != null)
                                {
                                    ((StochasticMomentumIndex)i).SetStochasticMomentumIndexData(this.dataValues, sMomentum, smiSignal);
                                }
                                else
                                {
                                    ((StochasticMomentumIndex)i).SetStochasticMomentumIndexData(null, null, null);
                                }
                            }
                            else if (i is StochasticOscillator)
                            {
                                int periodCount = ((StochasticOscillator)i).PeriodCount;
                                double[] stochOscill = null;
                                double[] signalValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                // Only the oscillator line decides set or clear. The signal line
                                // may be null.
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    ((StochasticOscillator)i).GetStochasticOscillator(closeValues, highValues, lowValues, out stochOscill, out signalValues);
                                }
                                if (stochOscill != null)
                                {
                                    ((StochasticOscillator)i).SetStochasticOscillatorData(this.dataValues, stochOscill, signalValues);
                                }
                                else
                                {
                                    ((StochasticOscillator)i).SetStochasticOscillatorData(null, null, null);
                                }
                            }
                            else if (i is StochasticOscillatorSmoothed)
                            {
                                double[] stochValues;
                                double[] stochSignal;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);

                                ((StochasticOscillatorSmoothed)i).GetStochasticOscillatorSmoothed(closeValues, highValues, lowValues, out stochValues, out stochSignal);
                                if (stochValues != null && stochSignal != null)
                                {
                                    ((StochasticOscillatorSmoothed)i).SetStochasticOscillatorSmoothedData(this.dataValues, stochValues, stochSignal);
                                }
                                else
                                {
                                    ((StochasticOscillatorSmoothed)i).SetStochasticOscillatorSmoothedData(null, null, null);
                                }
                            }
                            else if (i is SwingIndex)
                            {
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] siValues = ((SwingIndex)i).GetSwingIndex(openValues, highValues, lowValues, closeValues);
                                if (siValues != null)
                                {
                                    ((SwingIndex)i).SetSwingIndexData(this.dataValues, siValues);
                                }
                                else
                                {
                                    ((SwingIndex)i).SetSwingIndexData(null, null);
                                }
                            }
                            else if (i is TradeVolumeIndex)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] tviValues = ((TradeVolumeIndex)i).GetTradeVolumeIndex(closeValues, volumeValues);
                                if (tviValues != null)
                                {
                                    ((TradeVolumeIndex)i).SetTradeVolumeIndexData(this.dataValues, tviValues);
                                }
                                else
                                {
                                    ((TradeVolumeIndex)i).SetTradeVolumeIndexData(null, null);
                                }
                            }
                            else if (i is TripleExponentialAverage)
                            {
                                TripleExponentialAverage trix = (TripleExponentialAverage)i;
                                int periodCount = trix.PeriodCount;
                                double[] ds = null;
                                double[] us = null;
                                if (periodCount > 0 && closeValues.Length > periodCount)
                                {
                                    trix.GetTripleExponentialAverage(closeValues, periodCount, out ds, out us);
                                }
                                if (ds != null)
                                {
                                    trix.SetTripleExponentialAverageData(this.dataValues, ds, us);
                                }
                                else
                                {
                                    trix.SetTripleExponentialAverageData(null, null, null);
                                }
                            }
                            else if (i is TrueStrengthIndex)
                            {
                                double[] ds;
                                double[] us;
                                ((TrueStrengthIndex)i).GetTrueStrengthIndex(closeValues, out ds, out us);
                                if (ds != null && us != null)
                                {
                                    ((TrueStrengthIndex)i).SetTrueStrengthIndexData(this.dataValues, ds, us);
                                }
                                else
                                {
                                    ((TrueStrengthIndex)i).SetTrueStrengthIndexData(null, null, null);
                                }
                            }
                            else if (i is TwiggsMoneyFlow)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] twIndexValues = ((TwiggsMoneyFlow)i).GetTwiggsMoneyFlow(closeValues, highValues, lowValues, volumeValues);
                                if (twIndexValues != null)
                                {
                                    ((TwiggsMoneyFlow)i).SetTwiggsMoneyFlowData(this.dataValues, twIndexValues);
                                }
                                else
                                {
                                    ((TwiggsMoneyFlow)i).SetTwiggsMoneyFlowData(null, null);
                                }
                            }
                            else if (i is UltimateOscillator)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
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
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] uosValues = ((UltimateOscillatorSmoothed)i).GetUltimateOscillatorSmoothed(closeValues, highValues, lowValues);
                                if (uosValues != null)
                                {
                                    ((UltimateOscillatorSmoothed)i).SetUltimateOscillatorSmoothedData(this.dataValues, uosValues);
                                }
                                else
                                {
                                    ((UltimateOscillatorSmoothed)i).SetUltimateOscillatorSmoothedData(null, null);
                                }
                            }
                            else if (i is VerticalHorizontalFilter)
                            {
                                double[] vhfValues = ((VerticalHorizontalFilter)i).GetVerticalHorizontalFilter(closeValues);
                                if (vhfValues != null)
                                {
                                    ((VerticalHorizontalFilter)i).SetVerticalHorizontalFilterData(this.dataValues, vhfValues);
                                }
                                else
                                {
                                    ((VerticalHorizontalFilter)i).SetVerticalHorizontalFilterData(null, null);
                                }
                            }
                            else if (i is VolumeOscillator)
                            {
                                double[] maValues;
                                double[] signalValues;
                                double[] top;
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                ((VolumeOscillator)i).GetVolumeOscillator(volumeValues, out maValues, out signalValues, out top);
                                // Only the main line is checked. The clearing call still passes
                                // the computed arrays along with null x values.
                                if (maValues != null)
                                {
                                    ((VolumeOscillator)i).SetVolumeOscillatorData(this.dataValues, maValues, signalValues, top, 1);
                                }
                                else
                                {
                                    ((VolumeOscillator)i).SetVolumeOscillatorData(null, maValues, signalValues, top, 1);
                                }
                            }
                            else if (i is VolumeRateOfChange)
                            {
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] maValues = ((VolumeRateOfChange)i).GetVolumeRateOfChange(volumeValues);
                                if (maValues != null)
                                {
                                    ((VolumeRateOfChange)i).SetVolumeRateOfChangeData(this.dataValues, maValues);
                                }
                                else
                                {
                                    ((VolumeRateOfChange)i).SetVolumeRateOfChangeData(null, null);
                                }
                            }
                            else if (i is VolumeStudy)
                            {
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                // Same rising/falling rule as the Volume branch: an unchanged
                                // close counts as rising.
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(this.loadedData);
                                double[] xValues = this.dataValues;
                                bool[] rising = new bool[openValues.Length];
                                for (int j = 0; j < openValues.Length; j++)
                                {
                                    if (closeValues[j] < openValues[j])
                                    {
                                        rising[j] = false;
                                    }
                                    else
                                    {
                                        rising[j] = true;
                                    }
                                }
                                ((VolumeStudy)i).SetVolumeStudyData(xValues, rising, volumeValues);
                            }
                            else if (i is WilliamsAccumulationDistribution)
                            {
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] widValues = ((WilliamsAccumulationDistribution)i).GetWilliamsAccumulationDistribution(closeValues, highValues, lowValues, volumeValues);
                                if (widValues != null)
                                {
                                    ((WilliamsAccumulationDistribution)i).SetWilliamsAccumulationDistributionData(this.dataValues, widValues);
                                }
                                else
                                {
                                    ((WilliamsAccumulationDistribution)i).SetWilliamsAccumulationDistributionData(null, null);
                                }
                            }
                            else if (i is WilliamsPercentRange)
                            {
                                WilliamsPercentRange wpr = (WilliamsPercentRange)i;
                                int periodCount = wpr.PeriodCount;
                                double[] wprValues = null;
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                if (periodCount > 0 && closeValues.Length >= periodCount &&
                                    highValues.Length >= periodCount && lowValues.Length >= periodCount)
                                {
                                    wprValues = wpr.GetWilliamsPercentRange(closeValues, highValues, lowValues, periodCount);
                                }
                                // When there is no result, the old series stays in place rather
                                // than being cleared.
                                if (wprValues != null)
                                {
                                    wpr.SetWilliamsPercentRangeData(this.dataValues, wprValues);
                                }
                            }
                            else if (i is WilliamsVariableAccumulationDistribution)
                            {
                                double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataValues);
                                double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(dataValues);
                                double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(dataValues);
                                double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataValues);
                                double[] wvList = ((WilliamsVariableAccumulationDistribution)i).GetWilliamsVariableAccumulationDistribution(openValues, closeValues, highValues, lowValues, volumeValues);
                                if (wvList != null)
                                {
                                    ((WilliamsVariableAccumulationDistribution)i).SetWilliamsVariableAccumulationDistributionData(this.dataValues, wvList);
                                }
                                else
                                {
                                    ((WilliamsVariableAccumulationDistribution)i).SetWilliamsVariableAccumulationDistributionData(null, null);
                                }
                            }
                            else if (i is ZValue)
                            {
                                double[] zValues = ((ZValue)i).GetZValue(closeValues);
                                if (zValues != null)
                                {
                                    ((ZValue)i).SetZValueData(this.dataValues, zValues);
                                }
                                else
                                {
                                    ((ZValue)i).SetZValueData(null, null);
                                }
                            }
                        }
                    }
                }
            }
            // The appearance pass does not depend on data. It re-applies each indicator's current
            // text rendering value, so the settings take effect again without recomputing
            // anything.
            if (updateFlags.HasFlag(IndicatorUpdateFlags.Appearance))
            {
                foreach (var i in indicators)
                {
                    if (i != null)
                    {
                        // The chart reference is also set here, so an appearance-only update works
                        // on indicators that have not been through the data pass.
                        i.OwnerChart = this;
                        if (i is ITextRenderingOptions)
                        {
                            ITextRenderingOptions textOptions = (ITextRenderingOptions)i;
                            // The value read from the indicator is written straight back to it,
                            // which re-applies the setting through SetTextRenderingOptions.
                            float depth = textOptions.GetTextRenderingOptions();
                            textOptions.SetTextRenderingOptions(depth);
                        }
                    }
                }
            }
            // Releases the hold taken at the start so the chart repaints once with all changes.
            this.LightningChart1.EndUpdate();
        }

    }
}
