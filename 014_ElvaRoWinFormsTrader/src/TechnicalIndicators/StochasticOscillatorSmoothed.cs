/*
 * Draws a smoothed stochastic oscillator in its own chart segment: a %K line and a %D line on a
 * value axis fixed at 0 to 100, a last-value label for each line, and ticks at 0, the oversold
 * level, the overbought level and 100. AttachToChart takes the owner's date-time axis and builds
 * these objects. CalculateValues picks the input series, runs the calculation and stores how many
 * leading timestamps each output lacks. UpdateLines reads those offsets to place points, so it
 * must follow CalculateValues for the same data. Property setters store values and refresh only
 * once the series exist.
 */
using System;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting;
using System.ComponentModel;
using ElvaRo.WinForms.Trader.Routines;
using System.Drawing;


namespace ElvaRo.WinForms.Trader.TechnicalIndicators

{
    /// <summary>Represents a Stochastic Oscillator (Smoothed) indicator.</summary>
    public class StochasticOscillatorSmoothed : SegmentIndicator
    {
        #region || Fields ||

        /// <summary>
        /// The %K series. It is null until AttachToChart builds it, and the property setters test
        /// for that before refreshing.
        /// </summary>
        internal PointLineSeries oscillatorLine;
        internal PointLineSeries maLine;
        /// <summary>
        /// The owner's date-time axis, shared as the X axis by both series and both value labels.
        /// </summary>
        internal AxisX dateTimeAxis;
        /// <summary>
        /// Value label for the latest %K value. Its colour follows OscillatorLineColor, and
        /// maCrossLine does the same for %D.
        /// </summary>
        internal ValueLabel oscillatorCrossLine;
        internal ValueLabel maCrossLine;

        /// <summary>
        /// The number of leading timestamps with no %K value: the timestamp count minus the %K
        /// output length. CalculateValues sets it, and UpdateLines and GetBufferSize read it.
        /// </summary>
        internal int oscillatorDataOffset;
        /// <summary>
        /// The same count for %D, also measured from the first timestamp. With 100 timestamps and
        /// 82 %D values it is 18.
        /// </summary>
        internal int oscillatorIndicatorOffset;

        #region STOCH PARAMETRERS

        /// <summary>
        /// Look-back length for %K. Like the two smoothing lengths below it, the setter raises any
        /// value below 1 to 1.
        /// </summary>
        internal int oscillatorPeriodCount = 14;
        internal int oscillatorSmoothingPeriods = 3;
        internal int movingAveragePeriods = 3;

        internal MovingAverageType oscillatorMovingAverage = MovingAverageType.SimpleMovingAverage;
        private const MovingAverageType OSCILLATOR_MOVING_AVERAGE_DEFAULT = MovingAverageType.SimpleMovingAverage;

        internal MovingAverageType maMovingAverage = MovingAverageType.SimpleMovingAverage;
        private const MovingAverageType MA_MOVING_AVERAGE_DEFAULT = MovingAverageType.SimpleMovingAverage;

        /// <summary>
        /// Levels drawn as coloured ticks on the 0 to 100 axis by UpdateCustomTicks. They are not
        /// checked against each other or against the axis range.
        /// </summary>
        internal double overboughtRange = 80;
        internal double oversoldRange = 20;

        #endregion

        #region APPEARANCE

        internal Color oscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal Color movingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color overboughtColor = Definitions.AppearanceSettings.RsiHighColor;
        internal Color oversoldColor = Definitions.AppearanceSettings.RsiLowColor;

        /// <summary>
        /// Width applied to both series and to their points.
        /// </summary>
        internal double lineWidth = 2;
        internal bool limitYToStackSegment = true;

        #endregion

        #region LEGEND TITLES

        private const string STOCHASTIC_TITLE = "Stochastic Oscillator (%K)";
        private const string MA_TITLE = "Moving Average (%D)";

        #endregion

        #endregion



        /// <summary>Initializes a new instance of the <see cref="StochasticOscillatorSmoothed"/> class.</summary>
        public StochasticOscillatorSmoothed() : base(null, null)
        {
            // Set before the series exist, because ConstructIndicatorObjects copies the title onto
            // the value axis.
            this.Title = "Stochastic Oscillator (Smoothed)";

            // Assigning through the properties runs their setters. The line setters do nothing yet
            // because no series exist, and the level colour setters queue a tick refresh through
            // ApplyIfConstructed.
            OscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
            MovingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;

            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }



        #region IndicatorConstruct


        /// <summary>
        /// Creates the two series, configures the value axis and the two cross lines, and then
        /// marks the objects as built. It runs from AttachToChart, after the date-time axis has been taken
        /// from the owner.
        /// </summary>
        private void ConstructIndicatorObjects()
        {
            // Oscillator line
            oscillatorLine = new PointLineSeries(this._view, this.dateTimeAxis, this._segmentYAxis);
            oscillatorLine.LineStyle.Width = LineWidth;
            oscillatorLine.Title.Text = "Stochastic Oscillator (%K)";
            oscillatorLine.Tag = this;
            this._view.PointLineSeries.Add(oscillatorLine);

            // Moving average line
            maLine = new PointLineSeries(this._view, this.dateTimeAxis, this._segmentYAxis);
            maLine.LineStyle.Width = LineWidth;
            maLine.Title.Text = "Moving Average (%D)";
            maLine.Tag = this;
            this._view.PointLineSeries.Add(maLine);

            // Stick line series to a stack
            oscillatorLine.LimitYToStackSegment = maLine.LimitYToStackSegment = LimitYToStackSegment;

            // Applies the width and colour to the line and its points together. The colour and
            // width setters reuse this call later.
            ChartRoutines.UpdateLineAndPointStyle(oscillatorLine, LineWidth, OscillatorLineColor);
            ChartRoutines.UpdateLineAndPointStyle(maLine, LineWidth, MovingAverageLineColor);

            // The value axis settings
            this._segmentYAxis.SetRange(0, 100);
            this._segmentYAxis.Title.Text = this.Title;
            // Enabled so the axis uses the ticks that UpdateCustomTicks builds below.
            this._segmentYAxis.CustomTicksEnabled = true;

            // The labels are added to the owner's _indicatorPanes list rather than to the view.
            // Their out-of-range visibility follows LimitYToStackSegment.
            oscillatorCrossLine = new ValueLabel(this._owner, this.dateTimeAxis, this._segmentYAxis);
            oscillatorCrossLine.SetValueLabelColor(OscillatorLineColor);
            oscillatorCrossLine.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(oscillatorCrossLine);

            maCrossLine = new ValueLabel(this._owner, this.dateTimeAxis, this._segmentYAxis);
            maCrossLine.SetValueLabelColor(MovingAverageLineColor);
            maCrossLine.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(maCrossLine);

            // Builds the four level ticks from the current range and colour values.
            this.UpdateCustomTicks();

            // Set last, after every series, label and tick exists.
            this._objectsConstructed = true;
        }


        /// <summary>
        /// Rebuilds the four axis ticks: 0 and 100 in the axis's major tick colour, and the
        /// oversold and overbought levels in their own colours. It is called at construction and by
        /// the four On...Changed handlers.
        /// </summary>
        internal void UpdateCustomTicks()
        {
            // Delete all custom ticks
            ChartRoutines.DisposeAllAndClear(this._segmentYAxis.CustomTicks);

            // Custom tick for zero line
            this._segmentYAxis.CustomTicks.Add(new CustomAxisTick(this._segmentYAxis, 0, "0", 8, true, this._segmentYAxis.MajorDivTickStyle.Color));

            // The label is rounded to a whole number, so an oversold level of 20.4 is drawn at
            // 20.4 but labelled 20.
            this._segmentYAxis.CustomTicks.Add(new CustomAxisTick(this._segmentYAxis,
                this.OversoldRange, this.OversoldRange.ToString("0"), 8, true, this.OversoldColor));

            this._segmentYAxis.CustomTicks.Add(new CustomAxisTick(this._segmentYAxis,
                this.OverboughtRange, this.OverboughtRange.ToString("0"), 8, true, this.OverboughtColor));

            this._segmentYAxis.CustomTicks.Add(new CustomAxisTick(this._segmentYAxis,
                100, "100", 8, true, this._segmentYAxis.MajorDivTickStyle.Color));

            // Called once, after the whole new set of ticks has been added.
            this._segmentYAxis.InvalidateCustomTicks();
        }




        internal override void AttachToChart(ElvaRo.WinForms.Trader.TradingChart owner)
        {
            base.AttachToChart(owner);
            // Read from _owner after the base call and before ConstructIndicatorObjects, which
            // passes this axis to both series and both labels.
            dateTimeAxis = _owner._xAxis; // The datetime axis
            ConstructIndicatorObjects();
        }

        internal override void RemoveIndicator()
        {
            // Delete lines from the view and dispose them
            this._view.PointLineSeries.Remove(oscillatorLine);
            oscillatorLine.Dispose();

            this._view.PointLineSeries.Remove(maLine);
            maLine.Dispose();

            this.oscillatorCrossLine.Dispose();
            this.maCrossLine.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY owner)
        {
            // %D gets its own title. %K and any other series get the indicator's Title.
            if (owner == this.maLine)
                return MA_TITLE;

            return this.Title;
        }    

        /// <summary>
        /// The number of leading timestamps without a value for the given series: the %D offset for
        /// maLine, and the %K offset for anything else, including the default null.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY owner = null)
        {
            if (owner == maLine)
                return oscillatorIndicatorOffset;
    
            return oscillatorDataOffset;
        }
 

        /// <inheritdoc/>
        public override double[][] GetIndicatorValues()
        {
            //  NOTE
            /* This method creates double arrays from the chart's internal buffers and returns those .
               This may increase garbage collection */
            double[][] indiVals = new double[2][];

            // Index 0 is %K and index 1 is %D. An indicator that uses this one as its source picks
            // between them with its _sourceIndex.
            indiVals[0] = oscillatorLine.GetYValues();
            indiVals[1] = maLine.GetYValues();
    
            return indiVals;
        }


        /// <summary>
        /// Picks the input series, runs the smoothed stochastic calculation and records the offsets
        /// that UpdateLines needs. The two incoming Y arrays are passed to the calculation as they
        /// are, and the results come back through the out parameters.
        /// </summary>
        internal void CalculateValues(
            double[] dateTimeTimestamps,
                    double[] adxOscillatorYData,
                    double[] adxMAYData,
                    out double[] oscillatorY,
                    out double[] maY)
        {
            // With neither a source indicator nor a source field, the timestamps themselves are
            // passed on as the input.
            double[] dataVals = dateTimeTimestamps;

            // Taken from the timestamps before dataVals is replaced, so both offsets are measured
            // against the timestamp count.
            int oscillatorDataCount = dataVals.Length; //        Oscillator data count

            // Reset so that an earlier source indicator's offset does not carry over when no
            // source indicator is set now.
            _offset = 0; // Set the offset value to 0

            #region GET SOURCE DATA FOR CALCULATIONS

            //Get the source data
            if (this._sourceIndicator != null)
            {
                //If source indicator is set, use it
                double[][] sourceIndiVals = this._sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to 0 and is stored. With a source that returns
                // two arrays, an index of 2 or -1 becomes 0.
                if (this._sourceIndex < 0 || this._sourceIndex + 1 > sourceIndiVals.Length)
                    this._sourceIndex = 0;

                dataVals = sourceIndiVals[this._sourceIndex];
                // The source's own offset is kept so that UpdateLines can shift the points by it
                // as well.
                this._offset = this._sourceIndicator._offset;
            }
            else if (this._sourceField != null)
            {
                //If source field is set, use it
                OhlcData[] data = _owner.GetCurrentData();
                // A field outside these cases leaves dataVals as the timestamps.
                switch (this._sourceField)
                {
                    case OhlcField.Open:
                        dataVals = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        dataVals = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        dataVals = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;

                    case OhlcField.Close:
                        dataVals = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;

                    case OhlcField.Volume:
                        dataVals = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;

                    case OhlcField.OpenInterest:
                        dataVals = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }
            #endregion GET SOURCE DATA FOR CALCULATIONS


            // CALCULATE 
            TechnicalAnalysisRoutines.CalculateStochasticOscillatorSmoothed(
                dataVals, adxOscillatorYData, adxMAYData,
                OscillatorPeriodCount,
                OscillatorSmoothingPeriods,
                MovingAveragePeriods,
                OscillatorMovingAverage,
                MAMovingAverage, out oscillatorY, out maY);

            // Get offset values
            if (oscillatorY != null)
            {
                // For example, 100 timestamps and 84 %K values give a %K offset of 16, and 82 %D
                // values give a %D offset of 18.
                this.oscillatorDataOffset = oscillatorDataCount - oscillatorY.Length;
                this.oscillatorIndicatorOffset = oscillatorDataCount - maY.Length;
            }
            else
            {
                // With no %K output both offsets fall back to 0, and maY is not read.
                this.oscillatorDataOffset = 0;
                this.oscillatorIndicatorOffset = 0;
            }
        }



        // Update all
        internal void UpdateLines(
            double[] dateTimeTicks,
                    double[] oscillatorY,
             double[] maY)
        {
            // Both series are emptied first, so a call with no data leaves them blank instead of
            // showing old points.
            this.oscillatorLine.Clear();
            this.maLine.Clear();

            if (dateTimeTicks != null && oscillatorY != null)
            {
                // The X of each %K point is the timestamp the warm-up offset plus the
                // source indicator's own offset further on. With offset 16, the first %K value is placed at
                // dateTimeTicks[16].
                double[] oscillatorX = new double[oscillatorY.Length];
                for (int i = 0; i < oscillatorY.Length; i++)
                    oscillatorX[i] = dateTimeTicks[i + oscillatorDataOffset + _offset];

                oscillatorLine.AddPoints(oscillatorX, oscillatorY, false);

                if (maY != null)
                {
                    // %D takes the tail of the %K timestamps. With a %K offset of 16, a %D offset
                    // of 18 and 84 %K points, maX gets 84 - 18 + 16 = 82 entries, copied from
                    // oscillatorX starting at index 2.
                    double[] maX = new double[oscillatorX.Length - oscillatorIndicatorOffset + oscillatorDataOffset];
                    Array.Copy(oscillatorX, oscillatorIndicatorOffset - oscillatorDataOffset, maX, 0, maX.Length);
                    maLine.AddPoints(maX, maY, false);
                    // The %D label sits at the last %D value. Without %D output it gets
                    // Double.MaxValue instead.
                    this.maCrossLine.SetValueLabelPositionAndText(maY[maY.Length - 1]);
                }
                else
                    this.maCrossLine.SetValueLabelPositionAndText(Double.MaxValue);

                this.oscillatorCrossLine.SetValueLabelPositionAndText(oscillatorY[oscillatorY.Length - 1]);
            }
            else
            {
                // Without timestamps or %K output, both labels get Double.MaxValue instead of a
                // last value.
                this.oscillatorCrossLine.SetValueLabelPositionAndText(Double.MaxValue);
                this.maCrossLine.SetValueLabelPositionAndText(Double.MaxValue);
            }

            // Update other indicators
            foreach (Indicator temp in _owner.Indicators)
                temp.OnSourceUpdated(this);

            // Runs after every indicator in the owner's list has been passed this one through
            // OnSourceUpdated, and puts the axis back to 0 to 100.
            _segmentYAxis.SetRange(0, 100);

        }
        #endregion IndicatorConstruct


        #region appearance

        /// <summary>
        /// Applies the same label type to both value labels.
        /// </summary>
        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            oscillatorCrossLine.SetValueLabelType(type);
            maCrossLine.SetValueLabelType(type);
        }


        #endregion appearance

        #region || Properties ||


        #region stoch params

        /// <summary>Gets or sets the number of time periods used to calculate the oscillator (%K) values.</summary>
        [Description("The number of time periods used to calculate the oscillator (%K) values.")]
        [DefaultValue(typeof(int), "14")]
        public int OscillatorPeriodCount
        {
            get { return oscillatorPeriodCount; }
            set
            {
                // Values below 1 are raised to 1, so 0 or -5 becomes 1.
                if (value < 1)
                    value = 1;

                this.oscillatorPeriodCount = value;
                // Recalculates only once both series exist. Before AttachToChart the value is only
                // stored, and the first build uses it.
                if (oscillatorLine != null && maLine != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>Gets or sets the number of time periods used to smooth the oscillator (%K) line.</summary>
        [Description("The number of time periods used to smooth the oscillator (%K) line.")]
        [DefaultValue(typeof(int), "3")]
        public int OscillatorSmoothingPeriods
        {
            get { return oscillatorSmoothingPeriods; }
            set
            {
                // Same clamp and refresh rule as OscillatorPeriodCount.
                if (value < 1)
                    value = 1;

                this.oscillatorSmoothingPeriods = value;
                if (oscillatorLine != null && maLine != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>Gets or sets the number of time periods used to calculate the moving average (%D) values.</summary>
        [Description("The number of time periods used to calculate the moving average (%D) values.")]
        [DefaultValue(typeof(int), "3")]
        public int MovingAveragePeriods
        {
            get
            {
                return movingAveragePeriods;
            }
            set
            {
                if (value < 1)
                    value = 1;

                this.movingAveragePeriods = value;


                if (oscillatorLine != null && maLine != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>Gets or sets which moving average is used to smooth the oscillator (%K) line.</summary>
        [Description("Gets or sets which moving average is used to smooth the oscillator (%K) line.")]
        [DefaultValue(OSCILLATOR_MOVING_AVERAGE_DEFAULT)]
        public MovingAverageType OscillatorMovingAverage
        {
            get { return oscillatorMovingAverage; }
            set
            {
                // Any enum value is stored as it is and handed to the calculation.
                oscillatorMovingAverage = value;

                if (oscillatorLine != null && maLine != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>Gets or sets which moving average is used to calculate the moving average (%D) line.</summary>
        [Description("Gets or sets which moving average is used to calculate the moving average (%D) line.")]
        [DefaultValue(MA_MOVING_AVERAGE_DEFAULT)]
        public MovingAverageType MAMovingAverage
        {
            get { return maMovingAverage; }
            set
            {
                maMovingAverage = value;
                if (oscillatorLine != null && maLine != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>Gets or sets the overbought range, above which the instrument is considered overbought.</summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is 80.")]
        [DefaultValue(typeof(double), "80")]
        public double OverboughtRange
        {
            get { return overboughtRange; }
            set
            {
                overboughtRange = value;
                // Both range levels are stored with no check against each other or against the 0
                // to 100 axis. The ticks are rebuilt through ApplyIfConstructed.
                ApplyIfConstructed(new Action(OnOverboughtRangeChanged));
            }
        }

        /// <summary>Gets or sets the oversold range, below which the instrument is considered oversold.</summary>
        [Description("Oversold range. Values below this are considered oversold. Default value is 20.")]
        [DefaultValue(typeof(double), "20")]
        public double OversoldRange
        {
            get { return oversoldRange; }
            set
            {
                // Handled the same way as OverboughtRange.
                oversoldRange = value;
                ApplyIfConstructed(new Action(OnOversoldRangeChanged));
            }
        }

        #endregion stoch params


        #region appearance props

        /// <summary>Gets or sets the color of the Oscillator line.</summary>
        [Description("Gets or sets the color of the Oscillator line.")]
        public Color OscillatorLineColor
        {
            get
            {
                return oscillatorLineColor;
            }
            set
            {
                // The field is stored even before the series exist, and ConstructIndicatorObjects
                // reads it through the property. Once the series exist, the lambda restyles the
                // line and its label with the captured value.
                oscillatorLineColor = value;
                if (oscillatorLine != null)
                    ApplyIfConstructed(new Action(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(oscillatorLine, LineWidth, value);
                        oscillatorCrossLine.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }
                   ));
            }
        }

        /// <summary>Gets or sets the color of the Moving Average line.</summary>
        [Description("Gets or sets the color of the Moving Average line.")]
        public Color MovingAverageLineColor
        {
            get { return movingAverageLineColor; }
            set
            {
                movingAverageLineColor = value;
                // Tests only maLine, then restyles the %D line and its label in the same way.
                if (maLine != null)
                    ApplyIfConstructed(new Action(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(maLine, LineWidth, value);
                        maCrossLine.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }
                    ));
            }
        }

        /// <summary>Gets or sets the color of the overbought limit.</summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
            get { return overboughtColor; }
            set
            {
                // Tick colours are given when UpdateCustomTicks creates the ticks, so the handler
                // rebuilds the ticks to show the new colour.
                overboughtColor = value;
                ApplyIfConstructed(new Action(OnOverboughtColorChanged));
            }
        }

        /// <summary>Gets or sets the color of the oversold limit.</summary>
        [Description("Gets or sets the color of the oversold limit.")]
        public Color OversoldColor
        {
            get { return oversoldColor; }
            set
            {
                oversoldColor = value;
                ApplyIfConstructed(new Action(OnOversoldColorChanged));
            }
        }

        /// <summary>Gets or sets the width of the Oscillator and Moving Average lines.</summary>
        [Description("Gets or sets the width of the Oscillator and Moving Average lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return lineWidth; }
            set
            {
                // The lambda passes the new width together with the current colours, so both
                // series keep their colours.
                lineWidth = value;
                if (oscillatorLine != null && maLine != null)
                {
                    ApplyIfConstructed(new Action(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(oscillatorLine, value, this.OscillatorLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(maLine, value, MovingAverageLineColor);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>Indicator is clipped outside the segment it belongs to.</summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return limitYToStackSegment;
            }
            set
            {
                // Applies to both series and to the out-of-range visibility of both labels,
                // matching how ConstructIndicatorObjects set them.
                limitYToStackSegment = value;
                if (oscillatorLine != null && maLine != null)
                {
                    ApplyIfConstructed(new Action(() =>
                    {
                        oscillatorLine.LimitYToStackSegment = maLine.LimitYToStackSegment = value;
                        oscillatorCrossLine.SetVisibilityOfYOutofBoundsValue(value);
                        maCrossLine.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        #endregion appearance props

        #endregion || Properties ||

        #region Private Methods

        /// <summary>
        /// The four handlers below share one body: they rebuild the ticks from the current levels
        /// and colours, then request an appearance refresh.
        /// </summary>
        private void OnOverboughtRangeChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// A level change moves and relabels its tick, which only a full rebuild does here.
        /// </summary>
        private void OnOversoldRangeChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// The overbought colour shows only on its tick, so rebuilding the ticks is what applies
        /// it.
        /// </summary>
        private void OnOverboughtColorChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// Same as the overbought colour handler, for the oversold tick.
        /// </summary>
        private void OnOversoldColorChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }




        #endregion private Methods


    }

}
