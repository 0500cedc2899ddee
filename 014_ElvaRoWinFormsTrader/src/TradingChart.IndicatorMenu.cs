/*
 * Turns a selection event into a new technical indicator on the chart. The event handler compares
 * the text form of whatever raised the event against a series of strings looked up from
 * StringTable. On the first match it constructs the corresponding indicator type and passes it to
 * the chart's Indicators collection. This part of the partial TradingChart class only adds to
 * Indicators; it never removes, reorders or configures entries. A fresh object is created per
 * event, so selecting one entry repeatedly yields several independent instances.
 */
using System;
using ElvaRo.WinForms.Trader.TechnicalIndicators;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Has the standard (object, EventArgs) handler signature, so any number of sources can
        /// share it. The argument e is never read, and all routing rests on sender. The key is
        /// sender.ToString(), which is called again for every comparison, and StringTable.Get is
        /// also called once per branch reached, so a match near the end costs many lookups. A null
        /// sender throws NullReferenceException at the first comparison. If no string matches, the
        /// method ends without adding anything.
        /// </summary>
        private void AddIndicatorByName(object sender, EventArgs e)
        {
            // Branches compare against StringTable.Get with a numeric id rather than a literal, so
            // the text each branch answers to lives in the table. Changing a table entry changes
            // which sender reaches a branch without any edit here.
            if (sender.ToString() == StringTable.Get(7779))
            {
                // Uses the parameterless constructor, as every branch does except the correlation
                // one further down. Whatever settings the new indicator starts with therefore come
                // from its own type, never from sender or e.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.AccumulationDistribution());
            }

            if (sender.ToString() == StringTable.Get(7801))
            {
                // The created object goes straight into Indicators.Add and no reference is kept in
                // this method, so any later access to it has to go through the Indicators
                // collection.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.AccumulativeSwingIndex());
                // Returning right after the Add stops the remaining comparisons. Once a key has
                // matched, no further ToString calls or StringTable lookups run, and this branch
                // contributes exactly one indicator for the event.
                return;
            }

            // Ids are not in ascending order; here 6550 follows 7801. Precedence is decided only
            // by position in this sequence, so if two ids ever resolved to equal text, the branch
            // written first would be the only one to fire.
            if (sender.ToString() == StringTable.Get(6550))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.Aroon());
                return;
            }

            if (sender.ToString() == StringTable.Get(6552))
            {
                // AroonOscillator sits under its own id beside Aroon. The two are separate types
                // reached by separate strings, and choosing one never adds the other.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.AroonOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6569))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.AverageDirectionalIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6599))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.AverageTrueRange());
                return;
            }

            if (sender.ToString() == StringTable.Get(6618))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.AwesomeOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6633))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.BalanceOfPower());
                return;
            }

            if (sender.ToString() == StringTable.Get(6654))
            {
                // Nothing checks whether an indicator of the same type is already present.
                // Selecting this entry twice passes two separate BollingerBand objects to
                // Indicators.Add.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.BollingerBand());
                return;
            }

            if (sender.ToString() == StringTable.Get(6409))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.CenterOfGravity());
                return;
            }

            if (sender.ToString() == StringTable.Get(6431))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ChaikinMoneyFlow());
                return;
            }

            if (sender.ToString() == StringTable.Get(6450))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ChaikinOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6465))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ChaikinVolatility());
                return;
            }

            if (sender.ToString() == StringTable.Get(6484))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ChandeForecastOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6515))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ChandeMomentumOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6286))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.CommodityChannelIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6310))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.CoppockCurve());
                return;
            }

            // The matching rule is the same as everywhere else: exact equality between the
            // sender's text and the table entry for this id.
            if (sender.ToString() == StringTable.Get(6320))
            {
                // Unlike every other branch, this constructor takes a string argument. The value
                // is a fixed literal, not taken from sender or e, and nothing in this method gives
                // the new object anything more.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.CorrelationCoefficient(""));
                return;
            }

            if (sender.ToString() == StringTable.Get(6344))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.DetrendedPriceOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6375))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.DonchianChannels());
                return;
            }

            if (sender.ToString() == StringTable.Get(6389))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.EaseOfMovement());
                return;
            }

            if (sender.ToString() == StringTable.Get(6154))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.EhlerFisherTransform());
                return;
            }

            if (sender.ToString() == StringTable.Get(6173))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ElderRayIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6189))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.EldersForceIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6209))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ElderThermometerCustom());
                return;
            }

            if (sender.ToString() == StringTable.Get(6238))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ExponentialMovingAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(6261))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.FractalChaosBands());
                return;
            }

            // To add a new entry, pick a table id whose text equals what the sender's ToString
            // reports, then insert a branch shaped like this one. Placing it earlier gives it
            // precedence if its text ever coincides with another entry's.
            if (sender.ToString() == StringTable.Get(7049))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.FractalChaosOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(7078))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.GopalakrishnanRangeIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(7101))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.HighLowBands());
                return;
            }

            if (sender.ToString() == StringTable.Get(7116))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.HighMinusLow());
                return;
            }

            if (sender.ToString() == StringTable.Get(7135))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.HistoricalVolatilityIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(7163))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.IchimokuCloud());
                return;
            }

            if (sender.ToString() == StringTable.Get(6922))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.IntradayMomentumIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6946))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.KeltnerChannels());
                return;
            }

            if (sender.ToString() == StringTable.Get(6963))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.KlingerVolumeOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6985))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.Kurtosis());
                return;
            }

            if (sender.ToString() == StringTable.Get(6998))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.LinearRegression());
                return;
            }

            if (sender.ToString() == StringTable.Get(7012))
            {
                // MovingAverageConvergenceDivergence and its Custom variant below are distinct
                // types under distinct ids. Nothing beyond string equality tells them apart, so a
                // table entry holding the wrong text would silently add the other type.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MovingAverageConvergenceDivergence());
                return;
            }

            if (sender.ToString() == StringTable.Get(7017))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MovingAverageConvergenceDivergenceCustom());
                return;
            }

            if (sender.ToString() == StringTable.Get(7029))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MarketFacilitationIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6803))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MassIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6814))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MedianPrice());
                return;
            }

            if (sender.ToString() == StringTable.Get(6827))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MomentumOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6847))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MoneyFlowIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6860))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.MovingAverageEnvelopes());
                return;
            }

            if (sender.ToString() == StringTable.Get(6885))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.NegativeVolumeIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6911))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.OnBalanceVolume());
                return;
            }

            if (sender.ToString() == StringTable.Get(6669))
            {
                // Like every other branch, this one adds the indicator as soon as the text
                // matches. Nothing here consults the chart's data first.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.OpenInterest());
                return;
            }

            if (sender.ToString() == StringTable.Get(6687))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ParabolicSAR());
                return;
            }

            if (sender.ToString() == StringTable.Get(6697))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.PercentagePriceOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6725))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.PerformanceIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6747))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.PositiveVolumeIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(6765))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.PrettyGoodOscillator());
                return;
            }

            // A sender whose text differs from every entry, even only by letter case or
            // surrounding spaces, falls through all branches, because == on strings compares
            // ordinally. No exception is raised and Indicators is left unchanged.
            if (sender.ToString() == StringTable.Get(5508))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.PriceVolumeTrend());
                return;
            }

            if (sender.ToString() == StringTable.Get(5531))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.PrimeNumberBands());
                return;
            }

            if (sender.ToString() == StringTable.Get(5550))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.PrimeNumberOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(5574))
            {
                // The indicator type names are used exactly as declared in the TechnicalIndicators
                // namespace. The full qualification means a type of the same name elsewhere cannot
                // be picked up by mistake.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.QStick());
                return;
            }

            if (sender.ToString() == StringTable.Get(5577))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.RainbowOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(5596))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.RandomWalkIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(5618))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.RateOfChange());
                return;
            }

            if (sender.ToString() == StringTable.Get(5629))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.RangeActionVerificationIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(5382))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.RelativeStrengthIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(5406))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.SchaffTrendCycle());
                return;
            }

            if (sender.ToString() == StringTable.Get(5421))
            {
                // The Signal variant is its own type under its own id. Adding it does not bring in
                // SchaffTrendCycle, so both entries must be chosen to have both objects in
                // Indicators.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.SchaffTrendCycleSignal());
                return;
            }

            if (sender.ToString() == StringTable.Get(5451))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.SimpleMovingAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(5469))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.Skewness());
                return;
            }

            if (sender.ToString() == StringTable.Get(5482))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.SQNTrend());
                return;
            }

            if (sender.ToString() == StringTable.Get(5488))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.StandardDeviation());
                return;
            }

            if (sender.ToString() == StringTable.Get(5255))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.StandardError());
                return;
            }

            if (sender.ToString() == StringTable.Get(5270))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.StandardErrorBands());
                return;
            }

            if (sender.ToString() == StringTable.Get(5291))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.StollerAverageRangeChannel());
                return;
            }

            if (sender.ToString() == StringTable.Get(5293))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.StochasticMomentumIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(5323))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.StochasticOscillator());
                return;
            }

            // Each branch reached repeats sender.ToString() and a table lookup. The outcome
            // therefore relies on ToString returning the same text on every call during one event.
            if (sender.ToString() == StringTable.Get(5341))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.StochasticOscillatorSmoothed());
                return;
            }

            if (sender.ToString() == StringTable.Get(5361))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.SuperTrend());
                return;
            }

            if (sender.ToString() == StringTable.Get(5372))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.SwingIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(5128))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.TradeVolumeIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(5151))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.TriangularMovingAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(5173))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.TripleExponentialAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(5200))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.TrueStrengthIndex());
                return;
            }

            if (sender.ToString() == StringTable.Get(5220))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.TimeSeriesMovingAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(5225))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.TwiggsMoneyFlow());
                return;
            }

            if (sender.ToString() == StringTable.Get(5247))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.TypicalPrice());
                return;
            }

            if (sender.ToString() == StringTable.Get(6025))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.UltimateOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6045))
            {
                // UltimateOscillatorSmoothed is matched separately from UltimateOscillator above.
                // Ordering between the two matters only if their table texts were equal, in which
                // case the earlier, unsmoothed branch would win.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.UltimateOscillatorSmoothed());
                return;
            }

            if (sender.ToString() == StringTable.Get(6057))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.VariableMovingAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(6081))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.VerticalHorizontalFilter());
                return;
            }

            if (sender.ToString() == StringTable.Get(6108))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.VIDYA());
                return;
            }

            if (sender.ToString() == StringTable.Get(6118))
            {
                // Even an entry as basic as Volume goes through the same path: it is created per
                // event and added without any check for an existing Volume instance.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.Volume());
                return;
            }

            if (sender.ToString() == StringTable.Get(6121))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.VolumeOscillator());
                return;
            }

            if (sender.ToString() == StringTable.Get(6143))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.VolumeRateOfChange());
                return;
            }

            if (sender.ToString() == StringTable.Get(5905))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.VolumeWeightedMovingAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(5914))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.WeightedClose());
                return;
            }

            if (sender.ToString() == StringTable.Get(5925))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.WeightedMovingAverage());
                return;
            }

            if (sender.ToString() == StringTable.Get(5949))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.WilliamsAccumulationDistribution());
                return;
            }

            if (sender.ToString() == StringTable.Get(5961))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.WilliamsPercentRange());
                return;
            }

            if (sender.ToString() == StringTable.Get(5984))
            {
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.WilliamsVariableAccumulationDistribution());
                return;
            }

            if (sender.ToString() == StringTable.Get(5989))
            {
                // Near the end of the sequence, a matching sender has passed through nearly every
                // earlier comparison. Each of those repeated its own ToString and StringTable.Get
                // call before reaching this one.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.WellesWilderSmoothingAverage());
                return;
            }

            // The last branch has no return because the method ends right after it. Any branch
            // appended below would also run after a ZValue match unless this branch gained a
            // return.
            if (sender.ToString() == StringTable.Get(5993))
            {
                // The ZValue object is handed to Indicators.Add like the others. After that,
                // control leaves the handler, since no comparisons remain.
                Indicators.Add(new ElvaRo.WinForms.Trader.TechnicalIndicators.ZValue());
            }
        }
    }
}
