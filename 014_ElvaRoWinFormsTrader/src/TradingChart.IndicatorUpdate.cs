/*
 * Recomputes the technical indicators attached to the trading chart from its aggregated OHLC bars,
 * and can also re-apply bar widths after an appearance change. UpdateIndicators wraps all of its
 * work between _chart.BeginUpdate and _chart.EndUpdate. When the Data flag is set and aggregated
 * data exists, it reads the close column once. Then, for each non-null indicator, it picks a
 * branch by runtime type and pulls the other columns that branch needs. It runs that indicator's
 * own calculation and passes the result, together with the shared _values time array, to the
 * indicator's update method, or passes nulls when no result came back. When the Appearance flag is
 * set, a second pass over the same list touches only IBarSeries_MACD indicators.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WinForms.Trader
{
    public unsafe partial class TradingChart : DataAwareControl
    {
        #region structure
        /// <summary>
        /// Data and Appearance are tested separately with HasFlag, so one call can do both, and the
        /// Data pass always runs first. The list is enumerated only by a block whose flag is set. A
        /// call carrying neither flag therefore reads nothing from the list, does only the
        /// BeginUpdate/EndUpdate pair, and sets _updateIndicatorsCloseButton. When either flag is
        /// set the list itself must be non-null, because foreach over a null list throws
        /// NullReferenceException. Null entries inside the list are skipped by both passes. Nothing
        /// is returned; every result is written into the indicators themselves through their own
        /// update methods.
        /// </summary>
        internal void UpdateIndicators(List<TechnicalIndicators.Indicator> indicators, IndicatorUpdateFlags flag)
        {
            // 1. lcu_d.BeginUpdate()
            _chart.BeginUpdate();

            // This field is set to true on every call, before either flag is looked at and whether
            // or not any indicator is recalculated. No path between here and the end of the method
            // returns early, so the matching _chart.EndUpdate is reached on every normal exit. Any
            // early return added inside this method has to call _chart.EndUpdate first, so that
            // the BeginUpdate/EndUpdate pair stays balanced.
            _updateIndicatorsCloseButton = true;

            // 2. if IndicatorUpdateFlags == IndicatorUpdateFlags.Data

            if (flag.HasFlag(IndicatorUpdateFlags.Data) && _aggregatedOhlcData != null)
            {
                // The Data pass runs only when the Data flag is set and _aggregatedOhlcData is
                // non-null. When the field is null, the whole pass is skipped: no indicator gets
                // even the null update call, and each one keeps whatever series it already had.
                // The field is read into the local ohlcData once, and most branches pull their
                // columns from this local. The Volume and VolumeStudy branches read their volume
                // column straight from the field. The OpenInterest branch picks between this field
                // and _filteredOhlcData.
                var ohlcData = _aggregatedOhlcData;
                // The close column is built once per call and shared by every branch below. A
                // branch must not write into it, because every indicator that comes later in the
                // list reads the same array. The open, high, low and volume columns are pulled per
                // branch, only by the branches that use them. So a list made only of close-based
                // studies never builds them, while a list with several high/low studies builds
                // those arrays once per such indicator.
                double[] closevalues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);

                // 3. for each Indicator (IndicatorUpdateFlags.Data)
                foreach (var indicator in indicators)
                {
                    // A null entry is skipped before anything else happens to it. No update method
                    // is called for it and the loop moves on to the next entry.
                    if (indicator == null)
                    {
                        continue;
                    }
                    // _owner is set before any calculation or update method of this indicator
                    // runs, so those calls already see this chart as the owner. It is set again on
                    // every call. When both flags are set, the Appearance pass below assigns the
                    // same value a second time.
                    indicator._owner = this;

                    // 4. Check instance type. Do specific calculations according to the type
                    if (indicator is BollingerBand)
                    {
                        // The three band outputs start as null. If the guard below skips the
                        // calculation, bbvalues1 stays null and the else path hands nulls to
                        // UpdateValuesToSeries. This is the first test of an else-if chain that
                        // runs in order, and an indicator takes the first branch whose type it
                        // matches. If a type listed here derived from another listed type, its
                        // position in the chain would decide which branch it takes, so keep more
                        // specific types ahead of their bases when adding entries.
                        BollingerBand r = (BollingerBand)indicator;
                        double[] bbvalues1 = null;
                        double[] bbvalues2 = null;
                        double[] bbvalues3 = null;

                        // High and low are pulled here even when the length guard below fails and
                        // they go unused. Nothing is cached between indicators, so each
                        // BollingerBand in the list pulls its own copies.
                        double[] highvalues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        double[] lowvalues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                        // PeriodCount is read into count once, so the guard and the calculation
                        // use the same value within this pass even if the property is computed on
                        // each read.
                        var count = r.PeriodCount;

                        // The calculation runs only when count is positive and there are at least
                        // count closes. With PeriodCount 20 and 20 bars, 20 >= 20 passes; with 19
                        // bars it fails, no outputs are produced and the series receive nulls.
                        // Several later branches (Aroon, ADX, ATR, RSI and others) use a strict >
                        // instead and need one more bar. NumberOfStandardDeviations is read from
                        // the indicator and passed back into its own calculation. The closes come
                        // first, then low, then high, which is a different order from most
                        // branches below.
                        if (count > 0 && closevalues.Length >= count)
                            r.CalculateIndicator(closevalues, lowvalues, highvalues, r.NumberOfStandardDeviations, count, out bbvalues1, out bbvalues2, out bbvalues3);
                        // Only bbvalues1 decides the path; bbvalues2 and bbvalues3 are passed on
                        // as the calculation left them. On success the outputs go in together with
                        // _values, the time array that every branch passes (the Volume branch
                        // calls it timeValues). On failure all four arguments are null, so the
                        // indicator is still called on every data pass, whatever the outcome.
                        if (bbvalues1 != null)
                            r.UpdateValuesToSeries(_values, bbvalues1, bbvalues2, bbvalues3);
                        else r.UpdateValuesToSeries(null, null, null, null);
                    }
                    else if (indicator is DonchianChannels)
                    {
                        // The Donchian branch works from high and low only; closevalues is not
                        // passed to either of its calls.
                        var dc = (DonchianChannels)indicator;
                        var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        // PeriodCount is read once into count and used both by the guard and as
                        // the lookback passed to DrawIndicator.
                        var count = dc.PeriodCount;

                        // Calculates dc bands using high values and low values from the lookback
                        double[] upper = null;
                        double[] lower = null;
                        double[] center = null;
                        // Unlike the Bollinger guard, this one checks both the high and the low
                        // lengths against count. With count 10, ten highs and ten lows pass (10 >=
                        // 10). If either array were shorter, DrawIndicator is not called and
                        // upper, lower and center keep their null start values.
                        if (count > 0 && highValues.Length >= count && lowValues.Length >= count)
                            dc.DrawIndicator(highValues, lowValues, count, out upper, out lower, out center);

                        // All three outputs must be non-null before DrawSeries receives real data.
                        // One missing output sends nulls for all four arguments, so the series are
                        // never fed a partial set of bands. DrawIndicator does the calculation and
                        // DrawSeries takes the results, always in that order within this branch.
                        if (upper != null && lower != null && center != null)
                            dc.DrawSeries(_values, upper, lower, center);
                        else dc.DrawSeries(null, null, null, null);
                    }
                    else if (indicator is FractalChaosBands)
                    {
                        // Fractal chaos bands are computed from high and low only. This branch
                        // checks no length or period itself and calls PerformCalculations every
                        // time it is reached.
                        var fb = (FractalChaosBands)indicator;
                        var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                        double[] upper = null;
                        double[] lower = null;

                        // The two outputs come back upper first, then lower, and the append call
                        // below takes them in the same order.
                        fb.PerformCalculations(highValues, lowValues, out upper, out lower);

                        // _values is passed twice, once as the time array for each band, so both
                        // bands are placed on the same time positions. Both outputs must be
                        // non-null; otherwise AppendIndicatorValues receives four nulls.
                        if (upper != null && lower != null)
                            fb.AppendIndicatorValues(_values, _values, upper, lower);
                        else fb.AppendIndicatorValues(null, null, null, null);
                    }
                    else if (indicator is HighLowBands)
                    {
                        // This band study takes only closevalues, so no high or low column is
                        // pulled in this branch, despite the type's name.
                        var highlow = (HighLowBands)indicator;

                        double[] upper = null;
                        double[] lower = null;
                        double[] center = null;

                        // The outputs come back in upper, lower, center order, and
                        // SetHighLowBandsData takes them in the same order after the time array.
                        highlow.GetHighLowBands(closevalues, out upper, out lower, out center);

                        // All three bands must be present; if any one is null, the setter receives
                        // four nulls rather than a partial set.
                        if (upper != null && lower != null && center != null)
                            highlow.SetHighLowBandsData(_values, upper, lower, center);
                        else highlow.SetHighLowBandsData(null, null, null, null);
                    }
                    else if (indicator is IchimokuCloud)
                    {
                        // The five Ichimoku outputs are filled by one CalculateValues call. Only
                        // high and low go into it; close enters this branch only as the fallback
                        // for the last output.
                        var ichimoku = (IchimokuCloud)indicator;
                        double[] outTenkansen = null;
                        double[] outKijunsen = null;
                        double[] outSenkouA = null;
                        double[] outSenkouB = null;
                        double[] outChikou = null;

                        var highvalues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowvalues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        // High and low are passed in that order. The out parameters come back as
                        // five separate arrays, which are then forwarded to SetValues in the same
                        // order.
                        ichimoku.CalculateValues(highvalues, lowvalues, out outTenkansen, out outKijunsen, out outSenkouA, out outSenkouB, out outChikou);

                        // When no Chikou output comes back, the shared closevalues array itself
                        // takes its place, so SetValues always receives a non-null fifth array. It
                        // is the same array object that every later branch reads, so nothing on
                        // the Ichimoku side may write into it.
                        if (outChikou == null)
                            outChikou = closevalues;

                        // Unlike most branches, there is no null gate here: SetValues is always
                        // called, and any of the first four outputs can be null when it is. The
                        // time array comes last in this argument list, not first as in the other
                        // branches.
                        ichimoku.SetValues(outTenkansen, outKijunsen, outSenkouA, outSenkouB, outChikou, _values);
                    }
                    else if (indicator is KeltnerChannels)
                    {
                        // Keltner channels take close, high and low in that order. The three
                        // outputs are declared on one line and passed as midline, upper, lower to
                        // both the calculation and the setter.
                        var keltner = (KeltnerChannels)indicator;
                        double[] midline = null; double[] upperLine = null; double[] lowerLine = null;
                        var highvalues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowvalues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                        // GetKeltnerChannels receives no period from this code; any lookback it
                        // uses comes from the indicator, not from this method.
                        keltner.GetKeltnerChannels(closevalues, highvalues, lowvalues, out midline, out upperLine, out lowerLine);

                        // All three lines must be present for real data to go through; otherwise
                        // SetKeltnerChannelsData is called with four nulls.
                        if (midline != null && upperLine != null && lowerLine != null)
                            keltner.SetKeltnerChannelsData(_values, midline, upperLine, lowerLine);
                        else keltner.SetKeltnerChannelsData(null, null, null, null);
                    }
                    else if (indicator is MedianPrice)
                    {
                        // MedianPrice returns its result directly instead of through out
                        // parameters. A null return is the only failure signal checked.
                        var medianprice = (MedianPrice)indicator;
                        var highvalues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowvalues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        // Only high and low are passed, in that order; close and open are not used
                        // by this branch.
                        double[] medianvalues = medianprice.Calculate(highvalues, lowvalues);
                        if (medianvalues != null)
                            medianprice.UpdateSeries(_values, medianvalues);
                        else medianprice.UpdateSeries(null, null);
                    }
                    else if (indicator is MovingAverage)
                    {
                        // The as cast cannot give null here, because the is test on the enclosing
                        // branch has just succeeded. Every MovingAverage takes this branch,
                        // including instances that are also VolumeWeightedMovingAverage, which get
                        // the volume-based calculation below. Because the chain stops at the first
                        // match, no later branch ever sees a MovingAverage.
                        var r_magmo = indicator as MovingAverage;
                        double[] movingaverage = null;

                        // Only a volume-weighted average needs the volume column, so volume is
                        // pulled inside this test and not for plain moving averages. Neither path
                        // has a period guard: a PeriodCount of zero, or one longer than the data,
                        // reaches the calculation as it is.
                        if (r_magmo is VolumeWeightedMovingAverage)
                        {
                            var volValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                            // The subclass calculation takes closes, volumes and the period. It is
                            // called through a second as cast on the same object, which cannot
                            // give null after the is test above.
                            movingaverage = (r_magmo as VolumeWeightedMovingAverage).calculateIndicator(closevalues, volValues, r_magmo.PeriodCount);
                        }
                        else movingaverage = r_magmo.CalculateMovingAverage(closevalues, r_magmo.PeriodCount);

                        // The same SetValues pair serves both paths. The only difference between a
                        // plain and a volume-weighted average is how movingaverage was produced.
                        if (movingaverage != null)
                            r_magmo.SetValues(_values, movingaverage);
                        else r_magmo.SetValues(null, null);
                    }
                    else if (indicator is MovingAverageEnvelopes)
                    {
                        // Moving average envelopes are computed from closes only. No period or
                        // width is passed from here, so whatever the calculation needs it takes
                        // from elsewhere than this method.
                        var ma = (MovingAverageEnvelopes)indicator;
                        double[] outMiddle = null;
                        double[] outUpper = null;
                        double[] outLower = null;

                        ma.CalculateValues(closevalues, out outMiddle, out outUpper, out outLower);

                        // Middle, upper and lower must all be present. The setter takes them in
                        // the same order as the calculation's out parameters, after the time
                        // array.
                        if (outMiddle != null && outUpper != null && outLower != null)
                            ma.UpdateSeries(_values, outMiddle, outUpper, outLower);
                        else ma.UpdateSeries(null, null, null, null);

                    }
                    else if (indicator is ParabolicSAR)
                    {
                        // Parabolic SAR is computed from high and low only, and its result comes
                        // back as a return value, not through out parameters.
                        var psar = (ParabolicSAR)indicator;
                        var highvalues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowvalues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        // indicator_calculate receives the two columns in high, low order with no
                        // period or step passed from here.
                        double[] parabolicsar = psar.indicator_calculate(highvalues, lowvalues);
                        if (parabolicsar != null)
                            psar.indicator_update(_values, parabolicsar);
                    }
                    else if (indicator is PrimeNumberBands)
                    {
                        // The prime number bands come back lower first, then upper, which is the
                        // reverse of the upper-then-lower order used by the Donchian and fractal
                        // branches. _WriteToChart takes them in the same lower, upper order.
                        var pnb = (PrimeNumberBands)indicator;
                        double[] lower = null; double[] upper = null;

                        pnb._CalculatePrimeNumberBands(closevalues, out lower, out upper);
                        // The failure form of _WriteToChart passes three nulls: the time array and
                        // both bands.
                        if (lower != null && upper != null)
                            pnb._WriteToChart(_values, lower, upper);
                        else pnb._WriteToChart(null, null, null);
                    }
                    else if (indicator is StandardErrorBands)
                    {
                        // This branch is computed from closes only. Its three outputs follow the
                        // midline, upper, lower order that the Keltner and Stoller branches also
                        // use.
                        double[] midline = null; double[] upperLine = null; double[] lowerLine = null;
                        var sbe = (StandardErrorBands)indicator;
                        sbe.CalculateBands(closevalues, out midline, out upperLine, out lowerLine);
                        // All three outputs must be non-null; otherwise SetSeriesValues receives
                        // four nulls.
                        if (midline != null && upperLine != null && lowerLine != null)
                            sbe.SetSeriesValues(_values, midline, upperLine, lowerLine);
                        else sbe.SetSeriesValues(null, null, null, null);
                    }
                    else if (indicator is StollerAverageRangeChannel)
                    {
                        // The Stoller channel takes close, high and low in that order. The three
                        // outputs are again midline, upper, lower.
                        var src = (StollerAverageRangeChannel)indicator;
                        double[] midline = null; double[] upperLine = null; double[] lowerLine = null;
                        var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        // No period is passed here; the calculation gets only the three price
                        // columns and the out parameters.
                        src.GetStollerAverageRangeChannel(closevalues, highValues, lowValues, out midline, out upperLine, out lowerLine);
                        // All three lines are required before SetStollerAverageRangeChannelData
                        // receives real data.
                        if (midline != null && upperLine != null && lowerLine != null)
                            src.SetStollerAverageRangeChannelData(_values, midline, upperLine, lowerLine);
                        else src.SetStollerAverageRangeChannelData(null, null, null, null);
                    }
                    else if (indicator is SuperTrend)
                    {
                        // SuperTrend takes close, high, low and its PeriodCount explicitly, with
                        // no length or period guard in this branch.
                        var st = (SuperTrend)indicator;
                        var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        double[] outSignals = null;
                        double[] outTrend = null;

                        // Two outputs come back. outSignals is listed before outTrend, and the
                        // update call below keeps that order.
                        st.CalculateDataCore(closevalues, highValues, lowValues, st.PeriodCount, out outSignals, out outTrend);
                        // Only outSignals is tested, so outTrend can reach UpdateSeries as null
                        // even on the success path. The failure form passes three nulls.
                        if (outSignals != null)
                            st.UpdateSeries(_values, outSignals, outTrend);
                        else st.UpdateSeries(null, null, null);

                    }
                    else if (indicator is TypicalPrice)
                    {
                        // The typical price calculation takes high, low, close in that order.
                        // Keltner and Stoller take close first, so swapping arrays in this call
                        // would still compile but would mix up the columns.
                        var tp = (TypicalPrice)indicator;
                        var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        // The result is returned directly; a null return sends AddNewData two
                        // nulls.
                        double[] typicalprices = tp.CalculateIndicatorValues(highValues, lowValues, closevalues);
                        if (typicalprices != null)
                            tp.AddNewData(_values, typicalprices);
                        else tp.AddNewData(null, null);
                    }
                    else if (indicator is WeightedClose)
                    {
                        // Weighted close also takes high, low, close in that order, the same as
                        // the typical price branch above.
                        var wc = (WeightedClose)indicator;
                        var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        // The returned array, here named weights, is the whole result of the study
                        // and is passed on unchanged with the time array.
                        double[] weights = wc.DoIndicatorCalculations(highValues, lowValues, closevalues);
                        if (weights != null)
                            wc.HandleCalculationResults(_values, weights);
                        else wc.HandleCalculationResults(null, null);
                    }
                    else if (indicator is Volume)
                    {
                        // Volume bars need a direction flag for each bar as well as the volume
                        // itself. The volume column is read from _aggregatedOhlcData, the same
                        // field ohlcData was copied from.
                        var vol = (Volume)indicator;
                        // The open column is only needed to compare with closes when setting the
                        // per-bar direction flags.
                        double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_aggregatedOhlcData);
                        // _values is given the local name timeValues here, which shows how it is
                        // used in every other branch: it is the per-bar time array passed to each
                        // update method.
                        double[] timeValues = _values;
                        // upticks gets one entry per open value. The loop below reads closevalues
                        // at the same index, so closevalues must have at least as many entries as
                        // openValues, or the loop throws IndexOutOfRangeException.
                        bool[] upticks = new bool[openValues.Length];
                        // In this case, we don't want the current value to change the uptick status
                        for (int i = 0; i < openValues.Length; i++)
                        {
                            // A bar is marked false only when its close is strictly below its
                            // open. A bar with open 10.0 and close 10.0 counts as true, while open
                            // 10.0 and close 9.5 gives false.
                            if (closevalues[i] < openValues[i])
                                upticks[i] = false;
                            else upticks[i] = true;
                        }
                        // There is no null path in this branch: setIndicatorValues is always
                        // called with real arrays, in time, flags, volumes order.
                        vol.setIndicatorValues(timeValues, upticks, volumeValues);
                    }
                    // This is a separate if, not part of the else-if chain above, so it is tested
                    // for every non-null indicator, including one already handled above. Inside,
                    // the indicator is tried type by type with as casts, and only the first cast
                    // that succeeds gets a branch; the rest are skipped by the nested else blocks.
                    // A SegmentIndicator that matches none of the listed types gets no data update
                    // at all on this call.
                    if (indicator is SegmentIndicator)
                    {
                        // An as cast is used instead of is plus a cast, so a failed match simply
                        // gives null and falls through to the next type in the nested else.
                        var ad = indicator as AccumulationDistribution;
                        if (ad != null)
                        {
                            double[] accumulationDistribution = null;
                            var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                            var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                            var volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                            // Close, high, low and volume are passed in that order, and the single
                            // returned array is the whole result.
                            accumulationDistribution = ad.CalculateOutputData(closevalues, highValues, lowValues, volumeValues);
                            if (accumulationDistribution != null)
                                ad.UpdateSeries(_values, accumulationDistribution);
                            else ad.UpdateSeries(null, null);
                        }
                        else
                        {
                            // The swing index needs all four price columns, passed as open, high,
                            // low, close.
                            var asi = indicator as AccumulativeSwingIndex;
                            if (asi != null)
                            {
                                var openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                                var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                // CalculateOutputData takes no period from this code, only the
                                // four columns.
                                var swingIndices = asi.CalculateOutputData(openValues, highValues, lowValues, closevalues);
                                if (swingIndices != null)
                                {
                                    // The time array for this series is rebuilt into a new array,
                                    // so the shared _values, which every other branch reads, is
                                    // never shifted or changed.
                                    var nonAdjustedTimeValues = new double[swingIndices.Length];
                                    // The copy starts at _values[1] and takes swingIndices.Length
                                    // entries. With 100 time values and 99 swing indices, entries
                                    // 1 to 99 are copied, so swingIndices[0] sits on the second
                                    // bar. _values must have at least swingIndices.Length + 1
                                    // entries, or Array.Copy throws ArgumentException. The
                                    // separate SwingIndex branch further down passes the full
                                    // _values without this shift.
                                    Array.Copy(_values, 1, nonAdjustedTimeValues, 0, swingIndices.Length);
                                    asi.UpdateSeries(nonAdjustedTimeValues, swingIndices);
                                }
                                else asi.UpdateSeries(null, null);

                            }
                            else
                            {
                                // The Aroon branch uses a period read from the indicator and
                                // checked here before the calculation runs.
                                var aroon = indicator as Aroon;
                                if (aroon != null)
                                {
                                    int periodCount = aroon.PeriodCount;

                                    double[] values1 = null;
                                    double[] values2 = null;
                                    var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                    var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                    // Both length tests are strict. With periodCount 25, at least
                                    // 26 highs and 26 lows are needed; exactly 25 leaves values1
                                    // and values2 null and PerformDraw gets three nulls. The close
                                    // column is not used.
                                    if (periodCount > 0 && highValues.Length > periodCount && lowValues.Length > periodCount)
                                        aroon.UpdateDataCalculations(highValues, lowValues, periodCount, out values1, out values2);
                                    // Both outputs must be present for PerformDraw to receive real
                                    // data.
                                    if (values1 != null && values2 != null)
                                        aroon.PerformDraw(_values, values1, values2);
                                    else aroon.PerformDraw(null, null, null);
                                }
                                else
                                {
                                    // The Aroon oscillator gets only high and low, with no period
                                    // passed or checked here, unlike the Aroon branch just above.
                                    var aroonOscillator = indicator as AroonOscillator;
                                    if (aroonOscillator != null)
                                    {
                                        var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                        var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                        // The result is returned directly; a null return sends
                                        // PerformDraw two nulls.
                                        var outAroonOscillator = aroonOscillator.UpdateDataCalculations(highValues, lowValues);
                                        if (outAroonOscillator != null)
                                            aroonOscillator.PerformDraw(_values, outAroonOscillator);
                                        else aroonOscillator.PerformDraw(null, null);
                                    }
                                    else
                                    {
                                        // The ADX branch reads PeriodCount once and checks it
                                        // against the close count only. The high and low lengths
                                        // are not compared here.
                                        var adx = indicator as AverageDirectionalIndex;
                                        if (adx != null)
                                        {
                                            int periodCount = adx.PeriodCount;
                                            double[] plusDM = null;
                                            double[] minusDM = null;
                                            double[] adxValues = null;
                                            var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                            var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                            // The test is strict: with periodCount 14, 14 closes
                                            // fail (14 > 14 is false) and 15 pass. When it fails,
                                            // plusDM stays null and UpdateData gets four nulls.
                                            if (periodCount > 0 && closevalues.Length > periodCount)
                                                adx.Calculate(closevalues, highValues, lowValues, periodCount, out plusDM, out minusDM, out adxValues);
                                            // plusDM alone decides the path; minusDM and adxValues
                                            // are forwarded as the calculation left them.
                                            if (plusDM != null)
                                                adx.UpdateData(_values, plusDM, minusDM, adxValues);
                                            else adx.UpdateData(null, null, null, null);
                                        }
                                        else
                                        {
                                            // Average true range also checks only the close count
                                            // against the period, strictly, before calling a
                                            // calculation that returns its result directly.
                                            var atr = indicator as AverageTrueRange;
                                            if (atr != null)
                                            {
                                                int periodCount = atr.PeriodCount;
                                                double[] values = null;
                                                var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                // With periodCount 14, at least 15 closes are
                                                // needed. Below that, values stays null and
                                                // UpdateData receives two nulls.
                                                if (periodCount > 0 && closevalues.Length > periodCount)
                                                    values = atr.Calculate(closevalues, highValues, lowValues, periodCount);
                                                if (values != null)
                                                    atr.UpdateData(_values, values);
                                                else atr.UpdateData(null, null);
                                            }
                                            else
                                            {
                                                // The awesome oscillator checks that both of its
                                                // periods are positive but passes neither of them.
                                                // The calculation gets only high and low, and no
                                                // data length is compared here.
                                                var ao = indicator as AwesomeOscillator;
                                                if (ao != null)
                                                {
                                                    double[] outputValues = null;
                                                    var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                    var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                    // If either period is zero or negative, outputValues
                                                    // stays null and DrawResults receives two nulls.
                                                    if (ao.PeriodCountShort > 0 && ao.PeriodCountLong > 0)
                                                        outputValues = ao.CalculateIndicatorValues(highValues, lowValues);
                                                    if (outputValues != null)
                                                        ao.DrawResults(_values, outputValues);
                                                    else ao.DrawResults(null, null);
                                                }
                                                else
                                                {
                                                    // Balance of power takes all four price columns,
                                                    // passed as open, high, low, close. There is no
                                                    // period or length guard in this branch.
                                                    var bop = indicator as BalanceOfPower;
                                                    if (bop != null)
                                                    {
                                                        double[] values = null;
                                                        var open = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                        values = bop.CalculateIndicatorValues(open, high, low, closevalues);
                                                        if (values != null)
                                                            bop.DrawResults(_values, values);
                                                        else bop.DrawResults(null, null);
                                                    }
                                                    else
                                                    {
                                                        // cgValues and cgAvgLine have no initializers,
                                                        // because the out arguments are assigned by
                                                        // CalculateIndicator before the null test reads
                                                        // them.
                                                        var ci = indicator as CenterOfGravity;
                                                        if (ci != null)
                                                        {
                                                            double[] cgValues; double[] cgAvgLine;
                                                            // Only closes go in. The two outputs are the values
                                                            // line and its average line.
                                                            ci.CalculateIndicator(closevalues, out cgValues, out cgAvgLine);
                                                            // Both lines must be present; otherwise
                                                            // UpdateValuesToSeries receives three nulls.
                                                            if (cgValues != null && cgAvgLine != null)
                                                                ci.UpdateValuesToSeries(_values, cgValues, cgAvgLine);
                                                            else ci.UpdateValuesToSeries(null, null, null);
                                                        }
                                                        else
                                                        {
                                                            // Chaikin money flow reads its PeriodCount twice,
                                                            // once in the guard and once in the call.
                                                            var cmf = indicator as ChaikinMoneyFlow;
                                                            if (cmf != null)
                                                            {
                                                                double[] result = null;
                                                                var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                // The close count must be strictly greater than
                                                                // PeriodCount. With PeriodCount 20, 21 closes are
                                                                // the minimum. High, low and volume follow close in
                                                                // the call.
                                                                if (cmf.PeriodCount > 0 && closevalues.Length > cmf.PeriodCount)
                                                                    result = cmf.CalculateIndicatorInternal(closevalues, high, low, volume, cmf.PeriodCount);
                                                                if (result != null)
                                                                    cmf.PostProcess(_values, result);
                                                                else cmf.PostProcess(null, null);
                                                            }
                                                            else
                                                            {
                                                                // The Chaikin oscillator needs two periods, read
                                                                // from the indicator, and both are passed to the
                                                                // calculation.
                                                                var co = indicator as ChaikinOscillator;
                                                                if (co != null)
                                                                {
                                                                    double[] values = null;
                                                                    var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                    var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                    var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                    // All three tests must pass: both periods positive
                                                                    // and more closes than the slow period. The fast
                                                                    // period is not compared with the data length. With
                                                                    // FastPeriodCount 3 and SlowPeriodCount 10, 11
                                                                    // closes are the minimum that lets the calculation
                                                                    // run.
                                                                    if (co.FastPeriodCount > 0 && co.SlowPeriodCount > 0 && closevalues.Length > co.SlowPeriodCount)
                                                                        values = co.CalculateIndicatorInternal(closevalues, high, low, volume, co.FastPeriodCount, co.SlowPeriodCount);
                                                                    // A null or skipped result sends PostProcess two
                                                                    // nulls; it is the same method name and pattern as
                                                                    // the money flow branch above.
                                                                    if (values != null)
                                                                        co.PostProcess(_values, values);
                                                                    else co.PostProcess(null, null);

                                                                }
                                                                else
                                                                {
                                                                    // Chaikin volatility is computed from high and low
                                                                    // only, with no guard in this branch.
                                                                    var cv = indicator as ChaikinVolatility;
                                                                    if (cv != null)
                                                                    {
                                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                        // The result is returned directly and passed to
                                                                        // DrawValuesToChart with the time array when
                                                                        // non-null.
                                                                        var result = cv.CalculateChaikinVolatility(high, low);
                                                                        if (result != null)
                                                                            cv.DrawValuesToChart(_values, result);
                                                                        else cv.DrawValuesToChart(null, null);
                                                                    }
                                                                    else
                                                                    {
                                                                        // The Chande forecast oscillator takes closes only
                                                                        // and does no length or period check here.
                                                                        var cfo = indicator as ChandeForecastOscillator;
                                                                        if (cfo != null)
                                                                        {
                                                                            var result = cfo.CalculateChandeForecastOscillator(closevalues);
                                                                            if (result != null)
                                                                                cfo.DrawValuesToChart(_values, result);
                                                                            else cfo.DrawValuesToChart(null, null);
                                                                        }
                                                                        else
                                                                        {
                                                                            // The Chande momentum branch passes PeriodCount
                                                                            // straight into _ChangeValuesIfNeeded with no guard.
                                                                            // The CCI branch below calls a method of the same
                                                                            // name but checks its period first.
                                                                            var cmo = indicator as ChandeMomentumOscillator;
                                                                            if (cmo != null)
                                                                            {
                                                                                // Despite the method name, its return value is the
                                                                                // full result, and it is the only thing tested
                                                                                // before _updateCMOValues runs.
                                                                                var result = cmo._ChangeValuesIfNeeded(closevalues, cmo.PeriodCount);
                                                                                if (result != null)
                                                                                    cmo._updateCMOValues(_values, result);
                                                                                else cmo._updateCMOValues(null, null);
                                                                            }
                                                                            else
                                                                            {
                                                                                // The commodity channel index takes close, high, low
                                                                                // and its period, in that order.
                                                                                var cci = indicator as CommodityChannelIndex;
                                                                                if (cci != null)
                                                                                {
                                                                                    double[] values = null;
                                                                                    var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                    var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                    // A strict guard again: with PeriodCount 20, 21
                                                                                    // closes are needed before the calculation runs.
                                                                                    // Otherwise _updateCCIValues receives two nulls.
                                                                                    if (cci.PeriodCount > 0 && closevalues.Length > cci.PeriodCount)
                                                                                        values = cci._ChangeValuesIfNeeded(closevalues, high, low, cci.PeriodCount);
                                                                                    if (values != null)
                                                                                        cci._updateCCIValues(_values, values);
                                                                                    else cci._updateCCIValues(null, null);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // The Coppock curve is computed from closes only;
                                                                                    // the result array is the whole series.
                                                                                    var cc = indicator as CoppockCurve;
                                                                                    if (cc != null)
                                                                                    {
                                                                                        var result = cc.Calculate(closevalues);
                                                                                        if (result != null)
                                                                                            cc.AddIndicatorData(_values, result);
                                                                                        else cc.AddIndicatorData(null, null);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // The correlation coefficient compares this chart's
                                                                                        // closes with a second series. That series is
                                                                                        // obtained from GetStockPerformance for the symbol
                                                                                        // stored on the indicator.
                                                                                        var corr = indicator as CorrelationCoefficient;
                                                                                        if (corr != null)
                                                                                        {
                                                                                            // closeValues2 is passed on as GetStockPerformance
                                                                                            // returns it, with no null or length check in this
                                                                                            // branch.
                                                                                            double[] closeValues2 = GetStockPerformance(corr.SymbolToCompare);

                                                                                            // closevalues is the first operand and the
                                                                                            // comparison series the second; swapping them
                                                                                            // changes which series is treated as this chart's
                                                                                            // own.
                                                                                            var result = corr.Calculate(closevalues, closeValues2);
                                                                                            if (result != null)
                                                                                                corr.AddIndicatorData(_values, result);
                                                                                            else corr.AddIndicatorData(null, null);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // The detrended price oscillator takes closes only,
                                                                                            // and the result goes to UpdateLinearSeries.
                                                                                            var dpo = indicator as DetrendedPriceOscillator;
                                                                                            if (dpo != null)
                                                                                            {
                                                                                                var result = dpo.CalculateDpoValues(closevalues);
                                                                                                if (result != null)
                                                                                                    dpo.UpdateLinearSeries(_values, result);
                                                                                                else dpo.UpdateLinearSeries(null, null);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Ease of movement uses high, low and volume, with
                                                                                                // no close and no period passed from here.
                                                                                                var eom = indicator as EaseOfMovement;
                                                                                                if (eom != null)
                                                                                                {
                                                                                                    var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                    var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                    var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                    // A null return from PerformCalculations sends
                                                                                                    // DisplayCalculatedValues two nulls.
                                                                                                    var result = eom.PerformCalculations(high, low, volume);
                                                                                                    if (result != null)
                                                                                                        eom.DisplayCalculatedValues(_values, result);
                                                                                                    else eom.DisplayCalculatedValues(null, null);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // The Fisher transform is computed from high and low
                                                                                                    // and returns two lines through out parameters.
                                                                                                    var effi = indicator as EhlerFisherTransform;
                                                                                                    if (effi != null)
                                                                                                    {
                                                                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                        double[] efftValues = null;
                                                                                                        double[] signalValues = null;
                                                                                                        // efftValues and signalValues come back in that
                                                                                                        // order and are passed on in the same order.
                                                                                                        effi.PerformCalculations(high, low, out efftValues, out signalValues);
                                                                                                        // Both lines must be present; otherwise
                                                                                                        // DisplayCalculatedValues receives three nulls.
                                                                                                        if (efftValues != null && signalValues != null)
                                                                                                            effi.DisplayCalculatedValues(_values, efftValues, signalValues);
                                                                                                        else effi.DisplayCalculatedValues(null, null, null);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // Elder-ray takes close, high, low, and its two
                                                                                                        // outputs come back through out parameters named
                                                                                                        // bullPower and bearPower.
                                                                                                        var eri = indicator as ElderRayIndex;
                                                                                                        if (eri != null)
                                                                                                        {
                                                                                                            var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                            var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                            double[] bullPower = null;
                                                                                                            double[] bearPower = null;

                                                                                                            eri.CalculateColors(closevalues, high, low, out bullPower, out bearPower);

                                                                                                            // This test uses ||, so Update runs when either
                                                                                                            // output exists, and the other can reach it as null.
                                                                                                            // Only when both are null does Update receive three
                                                                                                            // nulls.
                                                                                                            if (bullPower != null || bearPower != null)
                                                                                                                eri.Update(_values, bullPower, bearPower);
                                                                                                            else eri.Update(null, null, null);
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // Elder's force index is computed from closes,
                                                                                                            // volumes and PeriodCount, with no guard in this
                                                                                                            // branch.
                                                                                                            var efi = indicator as EldersForceIndex;
                                                                                                            if (efi != null)
                                                                                                            {
                                                                                                                var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);

                                                                                                                // CalculateColor returns the series itself; a null
                                                                                                                // return sends Update two nulls.
                                                                                                                var result = efi.CalculateColor(closevalues, volume, efi.PeriodCount);
                                                                                                                if (result != null)
                                                                                                                    efi.Update(_values, result);
                                                                                                                else efi.Update(null, null);
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // The thermometer is built from high and low, and
                                                                                                                // gives back a main line and an alert line.
                                                                                                                var eti = indicator as ElderThermometerCustom;
                                                                                                                if (eti != null)
                                                                                                                {
                                                                                                                    double[] thermo = null;
                                                                                                                    double[] alert = null;
                                                                                                                    var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                    var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                    eti.CalculatePriceData(high, low, out thermo, out alert);

                                                                                                                    // Both arrays must be present before
                                                                                                                    // UpdateLineCollections gets real data.
                                                                                                                    if (thermo != null && alert != null)
                                                                                                                        eti.UpdateLineCollections(_values, thermo, alert);
                                                                                                                    else eti.UpdateLineCollections(null, null, null);
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // The fractal chaos oscillator uses high and low
                                                                                                                    // only and returns its result directly.
                                                                                                                    var fco = indicator as FractalChaosOscillator;
                                                                                                                    if (fco != null)
                                                                                                                    {
                                                                                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                        var result = fco.CalculateFCO(high, low);
                                                                                                                        if (result != null)
                                                                                                                            fco.UpdateLineFromFCO(_values, result);
                                                                                                                        else fco.UpdateLineFromFCO(null, null);
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        // This range index is computed from high and low
                                                                                                                        // only; the result goes to UpdateLineFromGAPO with
                                                                                                                        // the time array.
                                                                                                                        var gri = indicator as GopalakrishnanRangeIndex;
                                                                                                                        if (gri != null)
                                                                                                                        {
                                                                                                                            var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                            var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                            var result = gri.CalculateGopalakrishnanRangeIndex(high, low);
                                                                                                                            if (result != null)
                                                                                                                                gri.UpdateLineFromGAPO(_values, result);
                                                                                                                            else gri.UpdateLineFromGAPO(null, null);
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            // HighMinusLow is computed from the high and low
                                                                                                                            // columns in that order, with no guard.
                                                                                                                            var hml = indicator as HighMinusLow;
                                                                                                                            if (hml != null)
                                                                                                                            {
                                                                                                                                var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                // A null result from CalculateValues sends SetValues
                                                                                                                                // two nulls.
                                                                                                                                var result = hml.CalculateValues(high, low);
                                                                                                                                if (result != null)
                                                                                                                                    hml.SetValues(_values, result);
                                                                                                                                else hml.SetValues(null, null);
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {

                                                                                                                                // Historical volatility takes closes only and does
                                                                                                                                // no period check in this branch.
                                                                                                                                var hvi = indicator as HistoricalVolatilityIndex;
                                                                                                                                if (hvi != null)
                                                                                                                                {
                                                                                                                                    var result = hvi.CalculateHistoricalVolatilityIndex(closevalues);
                                                                                                                                    if (result != null)
                                                                                                                                        hvi.RedrawIndicator(_values, result);
                                                                                                                                    else hvi.RedrawIndicator(null, null);
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    // The intraday momentum index uses open and close,
                                                                                                                                    // passed in that order; high and low are not pulled.
                                                                                                                                    var imi = indicator as IntradayMomentumIndex;
                                                                                                                                    if (imi != null)
                                                                                                                                    {
                                                                                                                                        var open = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                                                                                                                                        var result = imi.CalculateValues(open, closevalues);
                                                                                                                                        if (result != null)
                                                                                                                                            imi.UpdateIndicator(_values, result);
                                                                                                                                        else imi.UpdateIndicator(null, null);
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        // The Klinger branch pulls high, low and volume and
                                                                                                                                        // passes them after close.
                                                                                                                                        var kvo = indicator as KlingerVolumeOscillator;
                                                                                                                                        if (kvo != null)
                                                                                                                                        {
                                                                                                                                            var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                            var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                            var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                            double[] outKVO = null;
                                                                                                                                            double[] sig = null;
                                                                                                                                            double[] shst = null;

                                                                                                                                            // Three outputs come back: outKVO, sig and shst, in
                                                                                                                                            // that order.
                                                                                                                                            kvo.LoadData(closevalues, high, low, volume, out outKVO, out sig, out shst);
                                                                                                                                            // Only outKVO is tested; sig and shst are forwarded
                                                                                                                                            // as they are. The trailing 1.0f is the same on both
                                                                                                                                            // paths, as in the MACD, PPO and volume oscillator
                                                                                                                                            // branches.
                                                                                                                                            if (outKVO != null)
                                                                                                                                                kvo.LoadAppearanceAndDisplayIndicator(_values, outKVO, sig, shst, 1.0f);
                                                                                                                                            else kvo.LoadAppearanceAndDisplayIndicator(null, null, null, null, 1.0f);
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            // Kurtosis takes closes only and returns its series
                                                                                                                                            // directly.
                                                                                                                                            var ks = indicator as Kurtosis;
                                                                                                                                            if (ks != null)
                                                                                                                                            {
                                                                                                                                                var result = ks.CalculateKurtosisValues(closevalues);
                                                                                                                                                if (result != null)
                                                                                                                                                    ks.UpdateData(_values, result);
                                                                                                                                                else ks.UpdateData(null, null);
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                // One linear regression calculation feeds three
                                                                                                                                                // series. The indicator itself gets slope,
                                                                                                                                                // _slopeIndicator gets offsetValues, and
                                                                                                                                                // _linearRegressionIF gets deviationValues and
                                                                                                                                                // regressionTrend.
                                                                                                                                                var lr = indicator as LinearRegression;
                                                                                                                                                if (lr != null)
                                                                                                                                                {
                                                                                                                                                    double[] offsetValues = null;
                                                                                                                                                    double[] deviationValues = null;
                                                                                                                                                    double[] regressionTrend = null;
                                                                                                                                                    double[] slope = null;

                                                                                                                                                    // The four outputs come back in offset, deviation,
                                                                                                                                                    // trend, slope order, which differs from the order
                                                                                                                                                    // in which they are sent to the three series below.
                                                                                                                                                    lr.CalculateLinearRegressionValues(closevalues, out offsetValues, out deviationValues, out regressionTrend, out slope);

                                                                                                                                                    // Only offsetValues is tested, and it stands for the
                                                                                                                                                    // whole result. The other three arrays go through
                                                                                                                                                    // without their own null checks.
                                                                                                                                                    if (offsetValues != null)
                                                                                                                                                    {
                                                                                                                                                        // Offset and period are copied onto both child
                                                                                                                                                        // objects before any update call, so the updates
                                                                                                                                                        // below read values from this calculation rather
                                                                                                                                                        // than from a previous one.
                                                                                                                                                        lr._slopeIndicator._offset = lr._offset;
                                                                                                                                                        lr._linearRegressionIF._offset = lr._offset;
                                                                                                                                                        // The period given to both children is
                                                                                                                                                        // lr._firstValidIndex, not a PeriodCount value.
                                                                                                                                                        lr._slopeIndicator._period = lr._firstValidIndex;
                                                                                                                                                        lr._linearRegressionIF._period = lr._firstValidIndex;

                                                                                                                                                        // The parent's UpdateData runs before the two child
                                                                                                                                                        // updates, and all three receive the same _values.
                                                                                                                                                        lr.UpdateData(_values, slope);
                                                                                                                                                        lr._slopeIndicator._UpdateLindearRegressionValues(_values, offsetValues);
                                                                                                                                                        lr._linearRegressionIF._UpdateLindearRegressionValues(_values, deviationValues, regressionTrend);
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        // On failure, both children have their offset and
                                                                                                                                                        // period set to 0 before the null updates. This way
                                                                                                                                                        // they do not keep the numbers from an earlier
                                                                                                                                                        // successful pass.
                                                                                                                                                        lr._slopeIndicator._offset = 0;
                                                                                                                                                        lr._linearRegressionIF._offset = 0;
                                                                                                                                                        lr._slopeIndicator._period = 0;
                                                                                                                                                        lr._linearRegressionIF._period = 0;

                                                                                                                                                        // All three series get null-only updates, with the
                                                                                                                                                        // same parent-first order as the success path.
                                                                                                                                                        lr.UpdateData(null, null);
                                                                                                                                                        lr._slopeIndicator._UpdateLindearRegressionValues(null, null);
                                                                                                                                                        lr._linearRegressionIF._UpdateLindearRegressionValues(null, null, null);
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    // The market facilitation index takes high, low and
                                                                                                                                                    // volume, and gives back a value array and an int
                                                                                                                                                    // flag array.
                                                                                                                                                    var mfi = indicator as MarketFacilitationIndex;
                                                                                                                                                    if (mfi != null)
                                                                                                                                                    {
                                                                                                                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                        var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                        double[] marketIndex = null;
                                                                                                                                                        int[] flags = null;

                                                                                                                                                        // The outputs come back as marketIndex then flags.
                                                                                                                                                        mfi.CalculateIndicator(high, low, volume, out marketIndex, out flags);
                                                                                                                                                        // SetIndicatorValues takes flags before marketIndex,
                                                                                                                                                        // the reverse of the calculation's output order.
                                                                                                                                                        // Both must be non-null.
                                                                                                                                                        if (marketIndex != null && flags != null)
                                                                                                                                                            mfi.SetIndicatorValues(_values, flags, marketIndex);
                                                                                                                                                        else mfi.SetIndicatorValues(null, null, null);
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        // The mass index branch reads PeriodCount once into
                                                                                                                                                        // periodCount.
                                                                                                                                                        var mi = indicator as MassIndex;
                                                                                                                                                        if (mi != null)
                                                                                                                                                        {

                                                                                                                                                            int periodCount = mi.PeriodCount;
                                                                                                                                                            double[] result = null;
                                                                                                                                                            var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                            var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                            // Only the high count is checked against
                                                                                                                                                            // periodCount, strictly; low is passed without a
                                                                                                                                                            // length check. With periodCount 25, at least 26
                                                                                                                                                            // highs are needed.
                                                                                                                                                            if (periodCount > 0 && high.Length > periodCount)
                                                                                                                                                            {
                                                                                                                                                                result = mi.CalculateMassIndex(high, low, periodCount);
                                                                                                                                                            }
                                                                                                                                                            // When the guard fails, result keeps its null start
                                                                                                                                                            // value and SetIndicatorValues receives two nulls.
                                                                                                                                                            if (result != null)
                                                                                                                                                                mi.SetIndicatorValues(_values, result);
                                                                                                                                                            else mi.SetIndicatorValues(null, null);
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            // The momentum oscillator takes closes only and does
                                                                                                                                                            // no guard in this branch.
                                                                                                                                                            var mo = indicator as MomentumOscillator;
                                                                                                                                                            if (mo != null)
                                                                                                                                                            {
                                                                                                                                                                var result = mo.Calculate(closevalues);
                                                                                                                                                                if (result != null)
                                                                                                                                                                    mo.UpdateSeries(_values, result);
                                                                                                                                                                else mo.UpdateSeries(null, null);
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                            {
                                                                                                                                                                // The money flow index uses close, high, low and
                                                                                                                                                                // volume, and its own period.
                                                                                                                                                                var mfi2 = indicator as MoneyFlowIndex;
                                                                                                                                                                if (mfi2 != null)
                                                                                                                                                                {
                                                                                                                                                                    int periodCount = mfi2.PeriodCount;
                                                                                                                                                                    double[] values = null;
                                                                                                                                                                    var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                    var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                    var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                    // Strict guard: with periodCount 14, 15 closes are
                                                                                                                                                                    // the minimum. The period goes in last.
                                                                                                                                                                    if (periodCount > 0 && closevalues.Length > periodCount)
                                                                                                                                                                        values = mfi2.CalculateValues(closevalues, high, low, volume, periodCount);
                                                                                                                                                                    // Skipped or null results send SetValues two nulls.
                                                                                                                                                                    if (values != null)
                                                                                                                                                                        mfi2.SetValues(_values, values);
                                                                                                                                                                    else mfi2.SetValues(null, null);
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    // MACD reads three periods from the indicator.
                                                                                                                                                                    // Success needs the calculation's bool return to be
                                                                                                                                                                    // true, output1 to be non-null, and output1 to have
                                                                                                                                                                    // at least one element. An empty output1 counts as
                                                                                                                                                                    // failure.
                                                                                                                                                                    var macd = indicator as MovingAverageConvergenceDivergence;
                                                                                                                                                                    if (macd != null)
                                                                                                                                                                    {
                                                                                                                                                                        int longPeriodCount = macd.LongPeriodCount;
                                                                                                                                                                        int shortPeriodCount = macd.ShortPeriodCount;
                                                                                                                                                                        int signalPeriodCount = macd.SignalPeriodCount;
                                                                                                                                                                        double[] output1 = null;
                                                                                                                                                                        double[] output2 = null;
                                                                                                                                                                        double[] output3 = null;
                                                                                                                                                                        // calculated starts false, so when any period is
                                                                                                                                                                        // zero or negative the success test fails without
                                                                                                                                                                        // calling Calculate.
                                                                                                                                                                        bool calculated = false;

                                                                                                                                                                        // All three periods must be positive. They are
                                                                                                                                                                        // passed in long, short, signal order.
                                                                                                                                                                        if (longPeriodCount > 0 && shortPeriodCount > 0 && signalPeriodCount > 0)
                                                                                                                                                                            calculated = macd.Calculate(closevalues, longPeriodCount, shortPeriodCount, signalPeriodCount, out output1, out output2, out output3);

                                                                                                                                                                        // On failure Update still receives output1, output2
                                                                                                                                                                        // and output3 as they stand: whatever the
                                                                                                                                                                        // calculation left in them, or null if it never ran.
                                                                                                                                                                        // Only the time array is replaced by null. The 1.0f
                                                                                                                                                                        // argument is the same on both paths.
                                                                                                                                                                        if (calculated && output1 != null && output1.Length != 0)
                                                                                                                                                                            macd.Update(_values, output1, output2, output3, 1.0f);
                                                                                                                                                                        else macd.Update(null, output1, output2, output3, 1.0f);
                                                                                                                                                                    }
                                                                                                                                                                    else
                                                                                                                                                                    {
                                                                                                                                                                        // For this MACD type, UpdateData is the calculation
                                                                                                                                                                        // and UpdateAppearance is the series update. No
                                                                                                                                                                        // periods are passed from here.
                                                                                                                                                                        var customMacd = indicator as MovingAverageConvergenceDivergenceCustom;
                                                                                                                                                                        if (customMacd != null)
                                                                                                                                                                        {
                                                                                                                                                                            // The three outputs are declared on one line and
                                                                                                                                                                            // start as null, so the failure call below is well
                                                                                                                                                                            // defined even when UpdateData returns false early.
                                                                                                                                                                            double[] dl_output1 = null; double[] dl_output2 = null; double[] dl_output3 = null;
                                                                                                                                                                            // The && chain reads dl_output1 only after
                                                                                                                                                                            // UpdateData has run and returned true. An empty
                                                                                                                                                                            // first output is treated the same as a false
                                                                                                                                                                            // return.
                                                                                                                                                                            if (customMacd.UpdateData(closevalues, out dl_output1, out dl_output2, out dl_output3) && dl_output1 != null && dl_output1.Length != 0)
                                                                                                                                                                                customMacd.UpdateAppearance(_values, dl_output1, dl_output2, dl_output3, 1.0f);
                                                                                                                                                                            else customMacd.UpdateAppearance(null, dl_output1, dl_output2, dl_output3, 1.0f);
                                                                                                                                                                        }
                                                                                                                                                                        else
                                                                                                                                                                        {
                                                                                                                                                                            // The negative volume index takes closes and volumes
                                                                                                                                                                            // only.
                                                                                                                                                                            var nvi = indicator as NegativeVolumeIndex;
                                                                                                                                                                            if (nvi != null)
                                                                                                                                                                            {
                                                                                                                                                                                var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                                // A null return from CalculateValues sends
                                                                                                                                                                                // UpdateSeries two nulls.
                                                                                                                                                                                var result = nvi.CalculateValues(closevalues, volume);
                                                                                                                                                                                if (result != null)
                                                                                                                                                                                    nvi.UpdateSeries(_values, result);
                                                                                                                                                                                else nvi.UpdateSeries(null, null);
                                                                                                                                                                            }
                                                                                                                                                                            else
                                                                                                                                                                            {
                                                                                                                                                                                // On-balance volume is computed from closes and
                                                                                                                                                                                // volumes, and its result comes back as a return
                                                                                                                                                                                // value.
                                                                                                                                                                                var obv = indicator as OnBalanceVolume;
                                                                                                                                                                                if (obv != null)
                                                                                                                                                                                {
                                                                                                                                                                                    var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                                    // The same method-name pair, indicator_calculate and
                                                                                                                                                                                    // indicator_update, is used by the parabolic SAR
                                                                                                                                                                                    // branch, but with different inputs.
                                                                                                                                                                                    var result = obv.indicator_calculate(closevalues, volume);
                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                        obv.indicator_update(_values, result);
                                                                                                                                                                                    else obv.indicator_update(null, null);
                                                                                                                                                                                }
                                                                                                                                                                                else
                                                                                                                                                                                {
                                                                                                                                                                                    // Open interest is the one branch that can use a
                                                                                                                                                                                    // different bar set and a different time array from
                                                                                                                                                                                    // the rest of the loop.
                                                                                                                                                                                    var oi = indicator as OpenInterest;
                                                                                                                                                                                    if (oi != null)
                                                                                                                                                                                    {
                                                                                                                                                                                        // ohlcDataUsed and timeValuesUsed are chosen
                                                                                                                                                                                        // together, so the open interest values always stay
                                                                                                                                                                                        // paired with the time array of the same bar set.
                                                                                                                                                                                        OhlcData[] ohlcDataUsed = null;
                                                                                                                                                                                        double[] timeValuesUsed = null;
                                                                                                                                                                                        // The filtered bar set is used only when data
                                                                                                                                                                                        // packing is on, filtered data exists, and the price
                                                                                                                                                                                        // chart is a HighLowBar or Bars type. For every
                                                                                                                                                                                        // other chart type, or when any of these is false,
                                                                                                                                                                                        // the aggregated bars are used.
                                                                                                                                                                                        if (_dataPacking && _filteredOhlcData != null)
                                                                                                                                                                                        {
                                                                                                                                                                                            if (PriceChartType == PriceChartType.HighLowBar || PriceChartType == PriceChartType.Bars)
                                                                                                                                                                                            {
                                                                                                                                                                                                ohlcDataUsed = _filteredOhlcData;
                                                                                                                                                                                                // With the filtered bars, the time positions come
                                                                                                                                                                                                // from _segmentPositions, not _values.
                                                                                                                                                                                                timeValuesUsed = _segmentPositions;
                                                                                                                                                                                            }
                                                                                                                                                                                        }
                                                                                                                                                                                        // This fallback runs whenever the filtered choice
                                                                                                                                                                                        // was not made. Within the data pass
                                                                                                                                                                                        // _aggregatedOhlcData is already known to be
                                                                                                                                                                                        // non-null, so ohlcDataUsed is always set by this
                                                                                                                                                                                        // point.
                                                                                                                                                                                        if (ohlcDataUsed == null && _aggregatedOhlcData != null)
                                                                                                                                                                                        {
                                                                                                                                                                                            ohlcDataUsed = _aggregatedOhlcData;
                                                                                                                                                                                            timeValuesUsed = _values;
                                                                                                                                                                                        }



                                                                                                                                                                                        // The open interest column is pulled from whichever
                                                                                                                                                                                        // bar set was chosen above.
                                                                                                                                                                                        var oi_arr = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcDataUsed);

                                                                                                                                                                                        // There is no null gate here: UpdateOiLine is always
                                                                                                                                                                                        // called, and LineWidth is passed as a float.
                                                                                                                                                                                        oi.UpdateOiLine(timeValuesUsed, oi_arr, (float)oi.LineWidth);
                                                                                                                                                                                    }
                                                                                                                                                                                    else
                                                                                                                                                                                    {
                                                                                                                                                                                        // The percentage price oscillator follows the same
                                                                                                                                                                                        // three-period pattern as the MACD branch, with its
                                                                                                                                                                                        // own calculation and view update names.
                                                                                                                                                                                        var poc = indicator as PercentagePriceOscillator;
                                                                                                                                                                                        if (poc != null)
                                                                                                                                                                                        {


                                                                                                                                                                                            int longPeriodCount = poc.LongPeriodCount;
                                                                                                                                                                                            int shortPeriodCount = poc.ShortPeriodCount;
                                                                                                                                                                                            int signalPeriodCount = poc.SignalPeriodCount;
                                                                                                                                                                                            double[] output1 = null;
                                                                                                                                                                                            double[] output2 = null;
                                                                                                                                                                                            double[] output3 = null;
                                                                                                                                                                                            // calculated starts false, so non-positive periods
                                                                                                                                                                                            // skip the calculation and lead to the failure call.
                                                                                                                                                                                            bool calculated = false;

                                                                                                                                                                                            // Periods are passed in long, short, signal order,
                                                                                                                                                                                            // and all three must be positive.
                                                                                                                                                                                            if (longPeriodCount > 0 && shortPeriodCount > 0 && signalPeriodCount > 0)
                                                                                                                                                                                                calculated = poc.calculateOutputValues(closevalues, longPeriodCount, shortPeriodCount, signalPeriodCount, out output1, out output2, out output3);

                                                                                                                                                                                            // Success needs a true return and a non-empty
                                                                                                                                                                                            // output1; an empty array counts as failure, as with
                                                                                                                                                                                            // MACD.
                                                                                                                                                                                            if (calculated && output1 != null && output1.Length != 0)
                                                                                                                                                                                            {
                                                                                                                                                                                                // The multiplier is 1.0f, the same value the failure
                                                                                                                                                                                                // path passes.
                                                                                                                                                                                                float multiplier = 1.0f;
                                                                                                                                                                                                poc.updateIndicatorValuesToView(_values, output1, output2, output3, multiplier);
                                                                                                                                                                                            }
                                                                                                                                                                                            else
                                                                                                                                                                                            {
                                                                                                                                                                                                // On failure the raw outputs are still passed, with
                                                                                                                                                                                                // a null time array.
                                                                                                                                                                                                poc.updateIndicatorValuesToView(null, output1, output2, output3, 1.0f);
                                                                                                                                                                                            }
                                                                                                                                                                                        }
                                                                                                                                                                                        else
                                                                                                                                                                                        {
                                                                                                                                                                                            // The performance index takes closes only and
                                                                                                                                                                                            // returns its result directly.
                                                                                                                                                                                            var pi = indicator as PerformanceIndex;
                                                                                                                                                                                            if (pi != null)
                                                                                                                                                                                            {
                                                                                                                                                                                                var result = pi.CalculatePerformanceIndexValues(closevalues);
                                                                                                                                                                                                if (result != null)
                                                                                                                                                                                                    pi.UpdateData(_values, result);
                                                                                                                                                                                                else pi.UpdateData(null, null);
                                                                                                                                                                                            }
                                                                                                                                                                                            else
                                                                                                                                                                                            {
                                                                                                                                                                                                // The positive volume index takes closes and
                                                                                                                                                                                                // volumes, mirroring the negative volume index
                                                                                                                                                                                                // branch above.
                                                                                                                                                                                                var pvi = indicator as PositiveVolumeIndex;
                                                                                                                                                                                                if (pvi != null)
                                                                                                                                                                                                {
                                                                                                                                                                                                    var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                    // A null result sends UpdateData two nulls.
                                                                                                                                                                                                    var result = pvi.CalculatePositiveVolumeIndexValues(closevalues, volume);
                                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                                        pvi.UpdateData(_values, result);
                                                                                                                                                                                                    else pvi.UpdateData(null, null);
                                                                                                                                                                                                }
                                                                                                                                                                                                else
                                                                                                                                                                                                {
                                                                                                                                                                                                    // The pretty good oscillator takes close, high and
                                                                                                                                                                                                    // low in that order.
                                                                                                                                                                                                    var pgo = indicator as PrettyGoodOscillator;
                                                                                                                                                                                                    if (pgo != null)
                                                                                                                                                                                                    {
                                                                                                                                                                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                        // No period is passed from here; the three columns
                                                                                                                                                                                                        // are the only inputs.
                                                                                                                                                                                                        var result = pgo.CalculatePrettyGoodOscillatorValues(closevalues, high, low);
                                                                                                                                                                                                        if (result != null)
                                                                                                                                                                                                            pgo.UpdateData(_values, result);
                                                                                                                                                                                                        else pgo.UpdateData(null, null);
                                                                                                                                                                                                    }
                                                                                                                                                                                                    else
                                                                                                                                                                                                    {
                                                                                                                                                                                                        // Price volume trend uses closes and volumes, and
                                                                                                                                                                                                        // writes its result with _WriteToChart.
                                                                                                                                                                                                        var pvt = indicator as PriceVolumeTrend;
                                                                                                                                                                                                        if (pvt != null)
                                                                                                                                                                                                        {
                                                                                                                                                                                                            var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                            // The failure form of this _WriteToChart has two
                                                                                                                                                                                                            // arguments, unlike the three-argument one in the
                                                                                                                                                                                                            // prime number bands branch.
                                                                                                                                                                                                            var result = pvt._CalculatePriceVolumeTrend(closevalues, volume);
                                                                                                                                                                                                            if (result != null)
                                                                                                                                                                                                                pvt._WriteToChart(_values, result);
                                                                                                                                                                                                            else pvt._WriteToChart(null, null);
                                                                                                                                                                                                        }
                                                                                                                                                                                                        else
                                                                                                                                                                                                        {
                                                                                                                                                                                                            // The prime number oscillator takes closes only, and
                                                                                                                                                                                                            // ShowValues receives its result.
                                                                                                                                                                                                            var pno = indicator as PrimeNumberOscillator;
                                                                                                                                                                                                            if (pno != null)
                                                                                                                                                                                                            {
                                                                                                                                                                                                                var result = pno.CalculateValues(closevalues);
                                                                                                                                                                                                                if (result != null)
                                                                                                                                                                                                                    pno.ShowValues(_values, result);
                                                                                                                                                                                                                else pno.ShowValues(null, null);
                                                                                                                                                                                                            }
                                                                                                                                                                                                            else
                                                                                                                                                                                                            {
                                                                                                                                                                                                                // QStick compares open and close only, passed in
                                                                                                                                                                                                                // that order.
                                                                                                                                                                                                                var qst = indicator as QStick;
                                                                                                                                                                                                                if (qst != null)
                                                                                                                                                                                                                {
                                                                                                                                                                                                                    var openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                    // The result is returned directly; a null return
                                                                                                                                                                                                                    // sends ShowValues two nulls.
                                                                                                                                                                                                                    var result = qst.CalculateValues(openValues, closevalues);
                                                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                                                        qst.ShowValues(_values, result);
                                                                                                                                                                                                                    else qst.ShowValues(null, null);
                                                                                                                                                                                                                }
                                                                                                                                                                                                                else
                                                                                                                                                                                                                {
                                                                                                                                                                                                                    // The rainbow oscillator gives back three arrays
                                                                                                                                                                                                                    // from closes: two value lines and a points array.
                                                                                                                                                                                                                    var ro = indicator as RainbowOscillator;
                                                                                                                                                                                                                    if (ro != null)
                                                                                                                                                                                                                    {
                                                                                                                                                                                                                        double[] roValues1 = null;
                                                                                                                                                                                                                        double[] roValues2 = null;
                                                                                                                                                                                                                        double[] roPoints = null;
                                                                                                                                                                                                                        // The out arguments come back in roValues1,
                                                                                                                                                                                                                        // roValues2, roPoints order.
                                                                                                                                                                                                                        ro.CalcIndicatorData(closevalues, out roValues1, out roValues2, out roPoints);
                                                                                                                                                                                                                        // All three must be present before UpdateAnchors
                                                                                                                                                                                                                        // receives real data.
                                                                                                                                                                                                                        if (roValues1 != null && roValues2 != null && roPoints != null)
                                                                                                                                                                                                                            ro.UpdateAnchors(_values, roValues1, roValues2, roPoints);
                                                                                                                                                                                                                        else ro.UpdateAnchors(null, null, null, null);
                                                                                                                                                                                                                    }
                                                                                                                                                                                                                    else
                                                                                                                                                                                                                    {
                                                                                                                                                                                                                        // The random walk index takes close, high and low
                                                                                                                                                                                                                        // columns.
                                                                                                                                                                                                                        var rwi = indicator as RandomWalkIndex;
                                                                                                                                                                                                                        if (rwi != null)
                                                                                                                                                                                                                        {
                                                                                                                                                                                                                            // These out variables are named high and low, but
                                                                                                                                                                                                                            // they hold the outputs of the calculation. They are
                                                                                                                                                                                                                            // separate from the highValues and lowValues columns
                                                                                                                                                                                                                            // pulled just below, and ShowIndicatorData receives
                                                                                                                                                                                                                            // these outputs.
                                                                                                                                                                                                                            double[] high = null;
                                                                                                                                                                                                                            double[] low = null;
                                                                                                                                                                                                                            var highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                            var lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                            // Columns are passed in close, high, low order,
                                                                                                                                                                                                                            // followed by the two outputs.
                                                                                                                                                                                                                            rwi.CalculateValuesFromHighLowClose(closevalues, highValues, lowValues, out high, out low);
                                                                                                                                                                                                                            // Both outputs are required; otherwise
                                                                                                                                                                                                                            // ShowIndicatorData receives three nulls.
                                                                                                                                                                                                                            if (high != null && low != null)
                                                                                                                                                                                                                                rwi.ShowIndicatorData(_values, high, low);
                                                                                                                                                                                                                            else rwi.ShowIndicatorData(null, null, null);
                                                                                                                                                                                                                        }
                                                                                                                                                                                                                        else
                                                                                                                                                                                                                        {
                                                                                                                                                                                                                            // This index is given only closevalues, even though
                                                                                                                                                                                                                            // its calculation method is named after high, low
                                                                                                                                                                                                                            // and close.
                                                                                                                                                                                                                            var raid = indicator as RangeActionVerificationIndex;
                                                                                                                                                                                                                            if (raid != null)
                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                // A null return leads to ShowIndicatorData(null,
                                                                                                                                                                                                                                // null).
                                                                                                                                                                                                                                var result = raid.CalculateValuesFromHighLowClose(closevalues);
                                                                                                                                                                                                                                if (result != null)
                                                                                                                                                                                                                                    raid.ShowIndicatorData(_values, result);
                                                                                                                                                                                                                                else raid.ShowIndicatorData(null, null);
                                                                                                                                                                                                                            }
                                                                                                                                                                                                                            else
                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                // Rate of change reads PeriodCount once and uses a
                                                                                                                                                                                                                                // non-strict guard.
                                                                                                                                                                                                                                var roc = indicator as RateOfChange;
                                                                                                                                                                                                                                if (roc != null)
                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                    int periodCount = roc.PeriodCount;
                                                                                                                                                                                                                                    double[] values = null;

                                                                                                                                                                                                                                    // Unlike RSI and most oscillators here, the test is
                                                                                                                                                                                                                                    // >=. With periodCount 12, 12 closes are enough.
                                                                                                                                                                                                                                    if (periodCount > 0 && closevalues.Length >= periodCount)
                                                                                                                                                                                                                                        values = roc.CalculateValues(closevalues, periodCount);

                                                                                                                                                                                                                                    // Skipped or null results send SetValues two nulls.
                                                                                                                                                                                                                                    if (values != null)
                                                                                                                                                                                                                                        roc.SetValues(_values, values);
                                                                                                                                                                                                                                    else roc.SetValues(null, null);
                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                else
                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                    // The relative strength index reads its period once
                                                                                                                                                                                                                                    // and uses a strict length guard.
                                                                                                                                                                                                                                    var rsi = indicator as RelativeStrengthIndex;
                                                                                                                                                                                                                                    if (rsi != null)
                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                        int periodCount = rsi.PeriodCount;
                                                                                                                                                                                                                                        double[] values = null;
                                                                                                                                                                                                                                        // With periodCount 14, 15 closes are needed; exactly
                                                                                                                                                                                                                                        // 14 leaves values null.
                                                                                                                                                                                                                                        if (periodCount > 0 && closevalues.Length > periodCount)
                                                                                                                                                                                                                                            values = rsi.RecalculateValues(closevalues, periodCount);
                                                                                                                                                                                                                                        // Only a non-null result reaches UpdateSeriesData
                                                                                                                                                                                                                                        // together with the time array.
                                                                                                                                                                                                                                        if (values != null)
                                                                                                                                                                                                                                            rsi.UpdateSeriesData(_values, values);
                                                                                                                                                                                                                                        else rsi.UpdateSeriesData(null, null);

                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                    else
                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                        // The SchaffTrendCycle instance is held in sdo. It
                                                                                                                                                                                                                                        // takes close, high, low in that order.
                                                                                                                                                                                                                                        var sdo = indicator as SchaffTrendCycle;
                                                                                                                                                                                                                                        if (sdo != null)
                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                            var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                            var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                            // No period is passed from here; the three columns
                                                                                                                                                                                                                                            // are the only inputs.
                                                                                                                                                                                                                                            var result = sdo.CalculateValues(closevalues, high, low);
                                                                                                                                                                                                                                            if (result != null)
                                                                                                                                                                                                                                                sdo.SetValues(_values, result);
                                                                                                                                                                                                                                            else sdo.SetValues(null, null);
                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                        else
                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                            // The signal variant, held in sto, takes the same
                                                                                                                                                                                                                                            // three columns and feeds PopulateSegmentSeries.
                                                                                                                                                                                                                                            var sto = indicator as SchaffTrendCycleSignal;
                                                                                                                                                                                                                                            if (sto != null)
                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                // A null result from ExecuteIndicatorCalculations
                                                                                                                                                                                                                                                // sends PopulateSegmentSeries two nulls.
                                                                                                                                                                                                                                                var result = sto.ExecuteIndicatorCalculations(closevalues, high, low);
                                                                                                                                                                                                                                                if (result != null)
                                                                                                                                                                                                                                                    sto.PopulateSegmentSeries(_values, result);
                                                                                                                                                                                                                                                else sto.PopulateSegmentSeries(null, null);
                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                            else
                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                // Skewness takes closes only, through lower-case
                                                                                                                                                                                                                                                // calculate and updateGraphic methods.
                                                                                                                                                                                                                                                var sk = indicator as Skewness;
                                                                                                                                                                                                                                                if (sk != null)
                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                    var result = sk.calculate(closevalues);
                                                                                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                                                                                        sk.updateGraphic(_values, result);
                                                                                                                                                                                                                                                    else sk.updateGraphic(null, null);
                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                else
                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                    // SQNTrend uses the same calculate/updateGraphic
                                                                                                                                                                                                                                                    // pair and closes-only input as the skewness branch.
                                                                                                                                                                                                                                                    var sqn = indicator as SQNTrend;
                                                                                                                                                                                                                                                    if (sqn != null)
                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                        var result = sqn.calculate(closevalues);
                                                                                                                                                                                                                                                        if (result != null)
                                                                                                                                                                                                                                                            sqn.updateGraphic(_values, result);
                                                                                                                                                                                                                                                        else sqn.updateGraphic(null, null);
                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                    else
                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                        // The standard deviation branch is a two-stage
                                                                                                                                                                                                                                                        // calculation: first a moving average of the closes,
                                                                                                                                                                                                                                                        // then the deviation over that average.
                                                                                                                                                                                                                                                        var sd = indicator as StandardDeviation;
                                                                                                                                                                                                                                                        if (sd != null)
                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                            // When the period exceeds the number of closes, the
                                                                                                                                                                                                                                                            // series is set to nulls straight away and no moving
                                                                                                                                                                                                                                                            // average is built. A period equal to the close
                                                                                                                                                                                                                                                            // count passes this test.
                                                                                                                                                                                                                                                            if (sd.PeriodCount > closevalues.Length)
                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                sd.SetSeriesValues(null, null);
                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                            else
                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                // The moving average type comes from the indicator,
                                                                                                                                                                                                                                                                // and the last argument is null. This call runs
                                                                                                                                                                                                                                                                // whenever the first test passes, including a
                                                                                                                                                                                                                                                                // PeriodCount of zero or less, because the > 0 test
                                                                                                                                                                                                                                                                // comes only after it.
                                                                                                                                                                                                                                                                double[] movingAverages = TechnicalAnalysisRoutines.CalculateTechnicalIndicator(closevalues, sd.PeriodCount, sd.MovingAverageType, null);
                                                                                                                                                                                                                                                                double[] tmpOutput = null;
                                                                                                                                                                                                                                                                // The deviation stage needs a positive period and
                                                                                                                                                                                                                                                                // more moving-average values than the period. With
                                                                                                                                                                                                                                                                // PeriodCount 10, movingAverages needs at least 11
                                                                                                                                                                                                                                                                // entries.
                                                                                                                                                                                                                                                                if (sd.PeriodCount > 0 && movingAverages.Length > sd.PeriodCount)
                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                    // CalculateValues works on movingAverages, not on
                                                                                                                                                                                                                                                                    // closevalues.
                                                                                                                                                                                                                                                                    tmpOutput = sd.CalculateValues(movingAverages, sd.PeriodCount);
                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                // When the second stage is skipped, tmpOutput stays
                                                                                                                                                                                                                                                                // null and SetSeriesValues receives two nulls.
                                                                                                                                                                                                                                                                if (tmpOutput != null)
                                                                                                                                                                                                                                                                    sd.SetSeriesValues(_values, tmpOutput);
                                                                                                                                                                                                                                                                else sd.SetSeriesValues(null, null);
                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                        else
                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                            // Standard error takes closes only and returns its
                                                                                                                                                                                                                                                            // series directly.
                                                                                                                                                                                                                                                            var se = indicator as StandardError;
                                                                                                                                                                                                                                                            if (se != null)
                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                // A null result from CalculateValues sends
                                                                                                                                                                                                                                                                // SetSeriesValues two nulls.
                                                                                                                                                                                                                                                                var result = se.CalculateValues(closevalues);
                                                                                                                                                                                                                                                                if (result != null)
                                                                                                                                                                                                                                                                    se.SetSeriesValues(_values, result);
                                                                                                                                                                                                                                                                else se.SetSeriesValues(null, null);
                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                            else
                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                // The stochastic momentum index gives back two lines
                                                                                                                                                                                                                                                                // through out parameters, here named bullPower and
                                                                                                                                                                                                                                                                // bearPower.
                                                                                                                                                                                                                                                                var smi = indicator as StochasticMomentumIndex;
                                                                                                                                                                                                                                                                if (smi != null)
                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                    double[] bullPower = null;
                                                                                                                                                                                                                                                                    double[] bearPower = null;

                                                                                                                                                                                                                                                                    var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                    var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                                                                    // Close, high and low are passed in that order.
                                                                                                                                                                                                                                                                    smi.Calculate(closevalues, high, low, out bullPower, out bearPower);

                                                                                                                                                                                                                                                                    // Both outputs must be present; otherwise AddPoints
                                                                                                                                                                                                                                                                    // receives three nulls.
                                                                                                                                                                                                                                                                    if (bullPower != null && bearPower != null)
                                                                                                                                                                                                                                                                        smi.AddPoints(_values, bullPower, bearPower);
                                                                                                                                                                                                                                                                    else smi.AddPoints(null, null, null);
                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                else
                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                    // The stochastic oscillator reads its period once,
                                                                                                                                                                                                                                                                    // but the period is used only in the guard; it is
                                                                                                                                                                                                                                                                    // not passed to the calculation.
                                                                                                                                                                                                                                                                    var so = indicator as StochasticOscillator;
                                                                                                                                                                                                                                                                    if (so != null)
                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                        int periodCount = so.PeriodCount;
                                                                                                                                                                                                                                                                        double[] outK = null;
                                                                                                                                                                                                                                                                        double[] outD = null;
                                                                                                                                                                                                                                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                                                                        // Strict guard: with periodCount 14, at least 15
                                                                                                                                                                                                                                                                        // closes are needed.
                                                                                                                                                                                                                                                                        if (periodCount > 0 && closevalues.Length > periodCount)
                                                                                                                                                                                                                                                                            so.CalculateIndicatorValues(closevalues, high, low, out outK, out outD);

                                                                                                                                                                                                                                                                        // outK alone decides the path, so outD can be null
                                                                                                                                                                                                                                                                        // when AddNewData receives real data.
                                                                                                                                                                                                                                                                        if (outK != null)
                                                                                                                                                                                                                                                                            so.AddNewData(_values, outK, outD);
                                                                                                                                                                                                                                                                        else so.AddNewData(null, null, null);
                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                    else
                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                        // The smoothed stochastic has no guard and computes
                                                                                                                                                                                                                                                                        // %K and %D lines from close, high and low.
                                                                                                                                                                                                                                                                        var sso = indicator as StochasticOscillatorSmoothed;
                                                                                                                                                                                                                                                                        if (sso != null)
                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                            double[] outK = null;
                                                                                                                                                                                                                                                                            double[] outD = null;
                                                                                                                                                                                                                                                                            var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                            var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                                                                            // The outputs come back K first, then D.
                                                                                                                                                                                                                                                                            sso.CalculateValues(closevalues, high, low, out outK, out outD);

                                                                                                                                                                                                                                                                            // Both lines are required, which is stricter than
                                                                                                                                                                                                                                                                            // the plain stochastic branch above.
                                                                                                                                                                                                                                                                            if (outK != null && outD != null)
                                                                                                                                                                                                                                                                                sso.UpdateLines(_values, outK, outD);
                                                                                                                                                                                                                                                                            else sso.UpdateLines(null, null, null);
                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                        else
                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                            // The swing index takes open, high, low and close.
                                                                                                                                                                                                                                                                            // It passes the full _values array, without the
                                                                                                                                                                                                                                                                            // one-bar shift used by the accumulative swing index
                                                                                                                                                                                                                                                                            // branch.
                                                                                                                                                                                                                                                                            var swi = indicator as SwingIndex;
                                                                                                                                                                                                                                                                            if (swi != null)
                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                var open = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                                                                                // The result is returned directly and sent with
                                                                                                                                                                                                                                                                                // _values when non-null.
                                                                                                                                                                                                                                                                                var result = swi.TechnicalCalculate(open, high, low, closevalues);
                                                                                                                                                                                                                                                                                if (result != null)
                                                                                                                                                                                                                                                                                    swi.UpdateData(_values, result);
                                                                                                                                                                                                                                                                                else swi.UpdateData(null, null);
                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                            else
                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                // The trade volume index uses closes and volumes
                                                                                                                                                                                                                                                                                // only.
                                                                                                                                                                                                                                                                                var tvi = indicator as TradeVolumeIndex;
                                                                                                                                                                                                                                                                                if (tvi != null)
                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                    var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                    // A null result sends UpdateData two nulls.
                                                                                                                                                                                                                                                                                    var result = tvi.TechnicalCalculate(closevalues, volume);
                                                                                                                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                                                                                                                        tvi.UpdateData(_values, result);
                                                                                                                                                                                                                                                                                    else tvi.UpdateData(null, null);
                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                else
                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                    // The triple exponential average reads its period
                                                                                                                                                                                                                                                                                    // once and gives back a values line and a signals
                                                                                                                                                                                                                                                                                    // line.
                                                                                                                                                                                                                                                                                    var tea = indicator as TripleExponentialAverage;
                                                                                                                                                                                                                                                                                    if (tea != null)
                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                        int periodCount = tea.PeriodCount;
                                                                                                                                                                                                                                                                                        double[] values = null;
                                                                                                                                                                                                                                                                                        double[] signals = null;

                                                                                                                                                                                                                                                                                        // Strict guard: with periodCount 15, 16 closes are
                                                                                                                                                                                                                                                                                        // the minimum.
                                                                                                                                                                                                                                                                                        if (periodCount > 0 && closevalues.Length > periodCount)
                                                                                                                                                                                                                                                                                            tea.CalculateValues(closevalues, periodCount, out values, out signals);
                                                                                                                                                                                                                                                                                        // Only values is tested; signals is forwarded as
                                                                                                                                                                                                                                                                                        // left by the calculation.
                                                                                                                                                                                                                                                                                        if (values != null)
                                                                                                                                                                                                                                                                                            tea.UpdateSeries(_values, values, signals);
                                                                                                                                                                                                                                                                                        else tea.UpdateSeries(null, null, null);
                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                    else
                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                        // The true strength index is computed from closes
                                                                                                                                                                                                                                                                                        // only, with two out arrays.
                                                                                                                                                                                                                                                                                        var tsi = indicator as TrueStrengthIndex;
                                                                                                                                                                                                                                                                                        if (tsi != null)
                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                            double[] bullPower = null;
                                                                                                                                                                                                                                                                                            double[] bearPower = null;
                                                                                                                                                                                                                                                                                            tsi.CalculateTSI(closevalues, out bullPower, out bearPower);

                                                                                                                                                                                                                                                                                            // Both arrays must be present; otherwise
                                                                                                                                                                                                                                                                                            // SetIndicatorValues receives three nulls.
                                                                                                                                                                                                                                                                                            if (bullPower != null && bearPower != null)
                                                                                                                                                                                                                                                                                                tsi.SetIndicatorValues(_values, bullPower, bearPower);
                                                                                                                                                                                                                                                                                            else tsi.SetIndicatorValues(null, null, null);
                                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                                        else
                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                            // Twiggs money flow takes close, high, low and
                                                                                                                                                                                                                                                                                            // volume, in that order.
                                                                                                                                                                                                                                                                                            var tmi = indicator as TwiggsMoneyFlow;
                                                                                                                                                                                                                                                                                            if (tmi != null)
                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                                                                                                var result = tmi.CalculateTMF(closevalues, high, low, volume);
                                                                                                                                                                                                                                                                                                // A null result leads to SetIndicatorValues(null,
                                                                                                                                                                                                                                                                                                // null).
                                                                                                                                                                                                                                                                                                if (result != null)
                                                                                                                                                                                                                                                                                                    tmi.SetIndicatorValues(_values, result);
                                                                                                                                                                                                                                                                                                else tmi.SetIndicatorValues(null, null);
                                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                                            else
                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                // The ultimate oscillator takes close, high and low,
                                                                                                                                                                                                                                                                                                // with no guard here.
                                                                                                                                                                                                                                                                                                var uo = indicator as UltimateOscillator;
                                                                                                                                                                                                                                                                                                if (uo != null)
                                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                                    var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                    var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                    var result = uo.CalculateValues(closevalues, high, low);
                                                                                                                                                                                                                                                                                                    // Only a non-null result is plotted with the time
                                                                                                                                                                                                                                                                                                    // array.
                                                                                                                                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                                                                                                                                        uo.PlotValues(_values, result);
                                                                                                                                                                                                                                                                                                    else uo.PlotValues(null, null);
                                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                                else
                                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                                    // The smoothed variant uses the same inputs and the
                                                                                                                                                                                                                                                                                                    // same PlotValues call as the branch above.
                                                                                                                                                                                                                                                                                                    var uos = indicator as UltimateOscillatorSmoothed;
                                                                                                                                                                                                                                                                                                    if (uos != null)
                                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                                        var high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                        var low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                        var result = uos.CalculateValues(closevalues, high, low);
                                                                                                                                                                                                                                                                                                        if (result != null)
                                                                                                                                                                                                                                                                                                            uos.PlotValues(_values, result);
                                                                                                                                                                                                                                                                                                        else uos.PlotValues(null, null);
                                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                                    else
                                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                                        // The vertical horizontal filter is computed from
                                                                                                                                                                                                                                                                                                        // closes only.
                                                                                                                                                                                                                                                                                                        var vhf = indicator as VerticalHorizontalFilter;
                                                                                                                                                                                                                                                                                                        if (vhf != null)
                                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                                            // The result of calcIndicator is the whole series
                                                                                                                                                                                                                                                                                                            // passed to setIndicatorValues.
                                                                                                                                                                                                                                                                                                            var result = vhf.calcIndicator(closevalues);
                                                                                                                                                                                                                                                                                                            if (result != null)
                                                                                                                                                                                                                                                                                                                vhf.setIndicatorValues(_values, result);
                                                                                                                                                                                                                                                                                                            else vhf.setIndicatorValues(null, null);
                                                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                                                        else
                                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                                            // The volume oscillator uses the volume column only
                                                                                                                                                                                                                                                                                                            // and gives back three outputs.
                                                                                                                                                                                                                                                                                                            var vo = indicator as VolumeOscillator;
                                                                                                                                                                                                                                                                                                            if (vo != null)
                                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                                var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                double[] output1 = null;
                                                                                                                                                                                                                                                                                                                double[] output2 = null;
                                                                                                                                                                                                                                                                                                                double[] output3 = null;
                                                                                                                                                                                                                                                                                                                // No period is passed from here; the three outputs
                                                                                                                                                                                                                                                                                                                // come back in order.
                                                                                                                                                                                                                                                                                                                vo.CalculateValues(volume, out output1, out output2, out output3);

                                                                                                                                                                                                                                                                                                                // output1 alone decides the path. On failure the raw
                                                                                                                                                                                                                                                                                                                // outputs are still passed, with a null time array,
                                                                                                                                                                                                                                                                                                                // as in the MACD branch.
                                                                                                                                                                                                                                                                                                                if (output1 != null)
                                                                                                                                                                                                                                                                                                                    vo.SetValues(_values, output1, output2, output3, 1.0f);
                                                                                                                                                                                                                                                                                                                else vo.SetValues(null, output1, output2, output3, 1.0f);

                                                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                                                            else
                                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                                // Volume rate of change takes volumes only.
                                                                                                                                                                                                                                                                                                                var vroc = indicator as VolumeRateOfChange;
                                                                                                                                                                                                                                                                                                                if (vroc != null)
                                                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                                                    var volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                    // A null result sends assignIndicatorValues two
                                                                                                                                                                                                                                                                                                                    // nulls.
                                                                                                                                                                                                                                                                                                                    var result = vroc.calculateIndicator(volume);
                                                                                                                                                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                                                                                                                                                        vroc.assignIndicatorValues(_values, result);
                                                                                                                                                                                                                                                                                                                    else vroc.assignIndicatorValues(null, null);
                                                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                                                else
                                                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                                                    // VolumeStudy builds the same per-bar direction
                                                                                                                                                                                                                                                                                                                    // flags as the Volume branch in the first chain, but
                                                                                                                                                                                                                                                                                                                    // is reached only through the SegmentIndicator
                                                                                                                                                                                                                                                                                                                    // check.
                                                                                                                                                                                                                                                                                                                    var vs = indicator as VolumeStudy;
                                                                                                                                                                                                                                                                                                                    if (vs != null)
                                                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                                                        double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                        // As in the Volume branch, the volume column is read
                                                                                                                                                                                                                                                                                                                        // from _aggregatedOhlcData directly instead of from
                                                                                                                                                                                                                                                                                                                        // the local ohlcData.
                                                                                                                                                                                                                                                                                                                        double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_aggregatedOhlcData);
                                                                                                                                                                                                                                                                                                                        double[] timeValues = _values;
                                                                                                                                                                                                                                                                                                                        // One flag per open value; closevalues is indexed in
                                                                                                                                                                                                                                                                                                                        // step with it, so it must be at least as long.
                                                                                                                                                                                                                                                                                                                        bool[] upticks = new bool[openValues.Length];
                                                                                                                                                                                                                                                                                                                        // In this case, we don't want the current value to change the uptick status
                                                                                                                                                                                                                                                                                                                        for (int i = 0; i < openValues.Length; i++)
                                                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                                                            // Strictly lower close gives false. Open 5.0 with
                                                                                                                                                                                                                                                                                                                            // close 5.0 is true; open 5.0 with close 4.8 is
                                                                                                                                                                                                                                                                                                                            // false.
                                                                                                                                                                                                                                                                                                                            if (closevalues[i] < openValues[i])
                                                                                                                                                                                                                                                                                                                                upticks[i] = false;
                                                                                                                                                                                                                                                                                                                            else upticks[i] = true;
                                                                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                                                                        // setData always receives real arrays; there is no
                                                                                                                                                                                                                                                                                                                        // null form in this branch.
                                                                                                                                                                                                                                                                                                                        vs.setData(timeValues, upticks, volumeValues);
                                                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                                                    else
                                                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                                                        // Williams accumulation/distribution takes close,
                                                                                                                                                                                                                                                                                                                        // high, low and volume, in that order.
                                                                                                                                                                                                                                                                                                                        var wadi = indicator as WilliamsAccumulationDistribution;
                                                                                                                                                                                                                                                                                                                        if (wadi != null)
                                                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                                                            double[] high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                            double[] low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                            double[] volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                                                                                                                            // DoIndicatorCalculations is the same method name as
                                                                                                                                                                                                                                                                                                                            // in the weighted close branch, but here it takes
                                                                                                                                                                                                                                                                                                                            // four columns.
                                                                                                                                                                                                                                                                                                                            var result = wadi.DoIndicatorCalculations(closevalues, high, low, volume);
                                                                                                                                                                                                                                                                                                                            if (result != null)
                                                                                                                                                                                                                                                                                                                                wadi.HandleCalculationResults(_values, result);
                                                                                                                                                                                                                                                                                                                            else wadi.HandleCalculationResults(null, null);
                                                                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                                                                        else
                                                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                                                            // Williams %R reads its period once and checks the
                                                                                                                                                                                                                                                                                                                            // close, high and low lengths with >=.
                                                                                                                                                                                                                                                                                                                            var wpr = indicator as WilliamsPercentRange;
                                                                                                                                                                                                                                                                                                                            if (wpr != null)
                                                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                                                int periodCount = wpr.PeriodCount;
                                                                                                                                                                                                                                                                                                                                double[] values = null;
                                                                                                                                                                                                                                                                                                                                double[] high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                                double[] low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                                // With periodCount 14, 14 bars in each of the three
                                                                                                                                                                                                                                                                                                                                // arrays pass, and 13 in any one of them fails.
                                                                                                                                                                                                                                                                                                                                if (periodCount > 0 && closevalues.Length >= periodCount && high.Length >= periodCount && low.Length >= periodCount)
                                                                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                                                                    values = wpr.CalculateValues(closevalues, high, low, periodCount);
                                                                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                                                                // The result is sent with the time array only when
                                                                                                                                                                                                                                                                                                                                // the calculation ran and returned a non-null array.
                                                                                                                                                                                                                                                                                                                                if (values != null)
                                                                                                                                                                                                                                                                                                                                    wpr.SetValues(_values, values);

                                                                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                                                                            else
                                                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                                                // This study takes five columns, with close second:
                                                                                                                                                                                                                                                                                                                                // open, close, high, low, volume.
                                                                                                                                                                                                                                                                                                                                var wvad = indicator as WilliamsVariableAccumulationDistribution;
                                                                                                                                                                                                                                                                                                                                if (wvad != null)
                                                                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                                                                    double[] open = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                                    double[] high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                                    double[] low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                                                                                                                                                                                                                                                                                                                                    double[] volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);

                                                                                                                                                                                                                                                                                                                                    // The result is returned directly; a null return
                                                                                                                                                                                                                                                                                                                                    // sends SetValues two nulls.
                                                                                                                                                                                                                                                                                                                                    var result = wvad.CalculateValues(open, closevalues, high, low, volume);
                                                                                                                                                                                                                                                                                                                                    if (result != null)
                                                                                                                                                                                                                                                                                                                                        wvad.SetValues(_values, result);
                                                                                                                                                                                                                                                                                                                                    else wvad.SetValues(null, null);
                                                                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                                                                else
                                                                                                                                                                                                                                                                                                                                {
                                                                                                                                                                                                                                                                                                                                    // ZValue is the last type tried. A SegmentIndicator
                                                                                                                                                                                                                                                                                                                                    // that is none of the types above gets no update
                                                                                                                                                                                                                                                                                                                                    // from this pass.
                                                                                                                                                                                                                                                                                                                                    var zval = indicator as ZValue;
                                                                                                                                                                                                                                                                                                                                    if (zval != null)
                                                                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                                                                        // Closes are the only input; the result is sent on
                                                                                                                                                                                                                                                                                                                                        // unchanged.
                                                                                                                                                                                                                                                                                                                                        var result = zval.CalculateZValue(closevalues);
                                                                                                                                                                                                                                                                                                                                        if (result != null)
                                                                                                                                                                                                                                                                                                                                            zval.SetValues(_values, result);
                                                                                                                                                                                                                                                                                                                                        else zval.SetValues(null, null);
                                                                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                        }
                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                }
                                                                                                                                                                                                                            }
                                                                                                                                                                                                                        }
                                                                                                                                                                                                                    }
                                                                                                                                                                                                                }
                                                                                                                                                                                                            }
                                                                                                                                                                                                        }
                                                                                                                                                                                                    }
                                                                                                                                                                                                }
                                                                                                                                                                                            }
                                                                                                                                                                                        }
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 5. if flag == IndicatorUpdateFlags.Appearance

            // Ensure that RSI and some other Studies will have their Thresholds updated.
            if (flag.HasFlag(IndicatorUpdateFlags.Appearance))
            {

                // The Appearance pass walks the same list again, after the Data pass if both flags
                // were given, and before EndUpdate.
                foreach (var i_abstract in indicators)
                {

                    // Null entries are skipped here as in the Data pass, so a list with nulls is
                    // handled the same way by both passes.
                    if (i_abstract == null)
                    {
                        continue;
                    }
                    // _owner is set again so that an Appearance-only call, which skips the Data
                    // pass, still sets the owner before any width call.
                    i_abstract._owner = this;
                    // Only the bar-series indicators have a bar width. The others pass through
                    // this loop untouched.
                    if (i_abstract is IBarSeries_MACD)
                    {
                        // The cast cannot fail, because the is test just succeeded.
                        IBarSeries_MACD i = (IBarSeries_MACD)i_abstract;
                        // The current width is read and then written back unchanged. The
                        // purpose is to make the setter run again, so the width is reapplied
                        // to the chart after appearance changes.
                        float currentMaxThreshold = i.GetCorrentWidth();
                        // The width is passed exactly as the getter reports it, with no clamping
                        // or conversion in this code.
                        i.SetLineWidth(currentMaxThreshold);
                    }
                }
            }
            // 6. lcu_d.EndUpdate()
            _chart.EndUpdate();
        }
        #endregion
    }
}
