/*
 * Keeps the MACD indicator's chart visuals in step with its dependency properties: each callback
 * casts the sender to the indicator, writes the new value into the series it affects and then asks
 * the indicator to refresh. Every callback returns early unless all seven series fields (MACD
 * line, signal line, zero line and the four histogram collections) exist. Values set before the
 * visuals are built, such as the constructor's assignments, are therefore only stored. Period
 * changes request an IndicatorUpdateFlags.Data refresh, which recomputes the values. Title, width,
 * colour and clipping changes request only IndicatorUpdateFlags.Appearance. Styling edits run
 * inside a delegate passed to Begin_InternalChange, with the Update call placed last inside that
 * delegate.
 */
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public partial class MovingAverageConvergenceDivergence
    {
        #region Change longPeriodChanged

        /// <summary>
        /// Runs when MacdTitle changes. It writes no series text itself and leaves applying the
        /// title to the appearance refresh.
        /// </summary>
        private static void OnMacdTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            // These fields stay null until InitStaticVisuals has created the series, so until then
            // the new value only lives in the dependency property.
            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            // Only appearance is refreshed, because a title has no effect on the computed MACD,
            // signal or histogram values.
            movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// Same pattern for SignalTitle, which GetSeriesTitle returns for the signal line.
        /// </summary>
        private static void OnSignalTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// HistogramTitle is the title GetSeriesTitle returns for any of the four histogram
        /// collections, so one change covers all of them.
        /// </summary>
        private static void OnHistogramTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
        }


        /// <summary>
        /// A new long period changes the slow exponential average, so the values must be recomputed
        /// rather than just redrawn.
        /// </summary>
        private static void OnLongPeriodChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;
            // Assigning the property from inside its own callback re-enters this method with 1.
            // That nested call passes this test and runs its own Data refresh, and then this outer
            // call refreshes again. For example, setting 0 stores 0, then 1 is stored, and the
            // recalculation is requested twice. The clamp sits after the guard above, so it takes
            // effect only once the series exist.
            if ((int)args.NewValue < 1)
                movingAverageConvergenceDivergence.LongPeriodCount = 1;

            // The Data flag leads to a fresh CalculateIndicatorValue with the current
            // ShortPeriodCount, LongPeriodCount and SignalPeriodCount.
            movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// A new short period changes the fast exponential average, so the values are recomputed.
        /// </summary>
        private static void OnShortPeriodChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;
            // Same clamp as for the long period: a value of 0 or below is replaced by 1 through a
            // nested callback, and the refresh then runs once inside it and once here.
            if ((int)args.NewValue < 1)
                movingAverageConvergenceDivergence.ShortPeriodCount = 1;

            movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// The signal period controls the average taken over the MACD values, so a change also
        /// needs a Data refresh.
        /// </summary>
        private static void OnSignalPeriodChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;
            // A value below 1 becomes 1 through a re-entrant set, with the same double refresh as
            // the other period handlers.
            if ((int)args.NewValue < 1)
                movingAverageConvergenceDivergence.SignalPeriodCount = 1;

            movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Data);
        }
        #endregion

        #region Change methods

        /// <summary>
        /// LineWidth applies only to the MACD and signal lines. The zero line keeps width 1 from
        /// InitStaticVisuals, and the histogram widths come from SetIndicatorValues and
        /// ILineSettings.SetWidth.
        /// </summary>
        private static void OnLineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                // UpdateLineAndPointStyle takes width and colour together, so each line is passed
                // its own current colour, and only its width changes.
                ChartRoutines.UpdateLineAndPointStyle(movingAverageConvergenceDivergence.macdLine, (double)args.NewValue,
                                    movingAverageConvergenceDivergence.MacdLineColor);
                ChartRoutines.UpdateLineAndPointStyle(movingAverageConvergenceDivergence.signalLine, (double)args.NewValue,
                                    movingAverageConvergenceDivergence.SignalLineColor);
                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// A new MACD colour is applied to both the line and its value label, so the label keeps
        /// matching the line.
        /// </summary>
        private static void OnMacdLineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(movingAverageConvergenceDivergence.macdLine,
                movingAverageConvergenceDivergence.LineWidth, (Color)args.NewValue);

                // The label gets the same colour that InitStaticVisuals gave it from MacdLineColor
                // at creation.
                movingAverageConvergenceDivergence.macdLabel.SetValueLabelStyle((Color)args.NewValue);

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Mirror of the MACD colour handler for the signal line and signalLabel, keeping LineWidth
        /// unchanged.
        /// </summary>
        private static void OnSignalLineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(movingAverageConvergenceDivergence.signalLine,
                    movingAverageConvergenceDivergence.LineWidth, (Color)args.NewValue);

                movingAverageConvergenceDivergence.signalLabel.SetValueLabelStyle((Color)args.NewValue);

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// BaseLineColor is the colour of zeroLine, the constant line drawn at value 0.
        /// </summary>
        private static void OnBaseLineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                // Only the zero line's colour changes; its width and value stay as
                // InitStaticVisuals set them.
                movingAverageConvergenceDivergence.zeroLine.LineStyle.Color = (Color)args.NewValue;

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// This colour is used for bars that are 0 or above and higher than the bar before them, as
        /// sorted in SetIndicatorValues.
        /// </summary>
        private static void OnHistogramPositiveStrongColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                movingAverageConvergenceDivergence.histogramPositiveStrong.LineStyle.Color = (Color)args.NewValue;

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// This colour is used for bars that are 0 or above and not higher than the bar before. The
        /// first bar always lands here when it is not negative.
        /// </summary>
        private static void OnHistogramPositiveWeakColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                movingAverageConvergenceDivergence.histogramPositiveWeak.LineStyle.Color = (Color)args.NewValue;

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// This colour is used for negative bars that are lower than the bar before them.
        /// </summary>
        private static void OnHistogramNegativeStrongColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                movingAverageConvergenceDivergence.histogramNegativeStrong.LineStyle.Color = (Color)args.NewValue;

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// This colour is used for negative bars that are not lower than the bar before, including
        /// a negative first bar.
        /// </summary>
        private static void OnHistogramNegativeWeakColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                movingAverageConvergenceDivergence.histogramNegativeWeak.LineStyle.Color = (Color)args.NewValue;

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// One flag drives clipping for every series of the indicator and the visibility of both
        /// value labels.
        /// </summary>
        private static void OnLimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MovingAverageConvergenceDivergence movingAverageConvergenceDivergence = (MovingAverageConvergenceDivergence)obj;

            if (movingAverageConvergenceDivergence.macdLine == null || movingAverageConvergenceDivergence.signalLine == null ||
                movingAverageConvergenceDivergence.zeroLine == null || movingAverageConvergenceDivergence.histogramPositiveStrong == null ||
                movingAverageConvergenceDivergence.histogramPositiveWeak == null || movingAverageConvergenceDivergence.histogramNegativeWeak == null ||
                movingAverageConvergenceDivergence.histogramNegativeStrong == null)
                return;

            movingAverageConvergenceDivergence.Begin_InternalChange(() =>
            {
                // All three lines get the same flag, so they clip together to the indicator's
                // stack segment.
                movingAverageConvergenceDivergence.macdLine.LimitYToStackSegment = 
                    movingAverageConvergenceDivergence.signalLine.LimitYToStackSegment =
                    movingAverageConvergenceDivergence.zeroLine.LimitYToStackSegment = (bool)args.NewValue;

                // The histogram collections follow the same flag, so bars and lines are clipped
                // alike.
                movingAverageConvergenceDivergence.histogramPositiveStrong.LimitYToStackSegment =
                movingAverageConvergenceDivergence.histogramPositiveWeak.LimitYToStackSegment = (bool)args.NewValue;

                movingAverageConvergenceDivergence.histogramNegativeStrong.LimitYToStackSegment =
                    movingAverageConvergenceDivergence.histogramNegativeWeak.LimitYToStackSegment = (bool)args.NewValue;

                // The flag is passed to SetHidden unchanged, so turning clipping on passes true to
                // both labels.
                movingAverageConvergenceDivergence.macdLabel.SetHidden((bool)args.NewValue);
                movingAverageConvergenceDivergence.signalLabel.SetHidden((bool)args.NewValue);

                movingAverageConvergenceDivergence.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion
    }
}
