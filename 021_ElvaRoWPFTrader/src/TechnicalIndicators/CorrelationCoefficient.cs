using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;
using ElvaRo.WPF.Charting;
#pragma warning disable 1591
namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Correlation Coefficient calculates the statistical relationship between two securities.
    /// By default, the indicator is plotted between the chart's symbol and Google (GOOG), and LineColor is set to IndicatorBlue in <see cref="ElvaRo.WinForms.Trader.Definitions.AppearanceSettings">AppearanceSettings</see>.
    /// Indicator calculations require a minimum period count of PeriodCount + 1 for the plotting.
    /// For a more detailed explanation about Correlation Coefficient and the component side calculations, see <a href="http://www.arborsoftware.com/help/Indicator/Def/default.htm?turl=indicators%2Fcorrelationcoefficientpage.htm">Technical Indicators: Correlation Coefficient</a>.
    /// </summary>
    public class CorrelationCoefficient : SegmentIndicator
    {
        internal PointLineSeries _curveSeries;
        internal ConstantLine _centerLine;
        internal AxisX _xAxis;
        internal ValueLabelLine _label;

        /// <summary>
        /// Number of leading input points with no coefficient (about PeriodCount, according to the
        /// summary), used to align the curve with the price bars.
        /// </summary>
        internal int _coppockOffset;
        /// <summary>
        /// The symbol of the security to which the current dataset is compared.
        /// </summary>
        [DefaultValue("GOOG")]
        [Description("The symbol of the security to which the current dataset is compared.")]
        public string SymbolToCompare
        {
            get
            {
                return symbolToCompare;
            }
            set
            {
                symbolToCompare = value;
                if (_curveSeries != null)
                {
                    // The title and the axis caption follow the compared symbol only after the
                    // indicator is attached; before that the constructor sets the title.
                    this.Title = "CC (" + value.ToString() + ")";
                    yAxisSeg.Title.Text = Title;
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        internal string symbolToCompare = "GOOG";

        /// <summary>
        /// The number of time periods in the Correlation Coefficient calculations.
        /// </summary>
        [DefaultValue(typeof(int), "20")]
        [Description("The number of time periods in the Correlation Coefficient calculations.")]
        public int PeriodCount
        {
            get
            {
                return periodCount;
            }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                periodCount = value;
                if (_curveSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        internal int periodCount = 20;

        /// <summary>
        /// Gets or sets the color of the Correlation Coefficient line.
        /// </summary>
        [Description("Gets or sets the color of the Elder's Force Index line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_curveSeries != null)
                {
                    // The line, the value label colour and the redraw are changed together on the
                    // chart painter.
                    Begin_InternalChange(() => { ChartRoutines.UpdateLineAndPointStyle(this._curveSeries, this.LineWidth, value); this._label.SetValueLabelStyle(value); this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of the Correlation Coefficient line.
        /// </summary>
        [Description("Gets or sets the width of the Elder's Force Index line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (_curveSeries != null)
                {
                    Begin_InternalChange(() => { ChartRoutines.UpdateLineAndPointStyle(this._curveSeries, value, this.LineColor); this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }
        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitToStack;
            }
            set
            {
                _limitToStack = value;
                if (_curveSeries != null)
                {
                    // The curve and the zero centre line are clipped together so that they never
                    // disagree.
                    Begin_InternalChange(() => { _curveSeries.LimitYToStackSegment = _centerLine.LimitYToStackSegment = _limitToStack; _label.SetHidden(_limitToStack);  this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }

        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2.0;
        internal bool _limitToStack = true;

        private const string sTextLine = "CC (GOOG)";
        /// <summary>
        /// Correlation Coefficient constructor.
        /// </summary>
        /// <param name="symbol">The compared symbol. Symbol dialog opens if an empty string is given or symbol is not found.</param>
        public CorrelationCoefficient(string symbol = "") : base(null, null)
        {
            // An empty symbol opens the symbol dialog. If the dialog is cancelled, the symbol
            // stays empty and the title becomes "CC ()".
            if (symbol == "")
            {
                SecondarySymbolDialog dlg = new SecondarySymbolDialog("GOOG");
                if (dlg.ShowDialog() == true)
                {
                    symbol = dlg.SelectedSymbol;
                    dlg.Close();
                }
            }
            SymbolToCompare = symbol;
            base.Title = "CC (" + symbol + ")";
            this.LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        void AddSeries()
        {
            _curveSeries = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
            _curveSeries.LineStyle.Width = this.LineWidth;
            _curveSeries.Title.Text = Title;
            _curveSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_curveSeries);

            // This zero reference line is not part of the data. It is hidden from the legend,
            // drawn behind the curve and cannot be dragged.
            _centerLine = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
            _centerLine.LineStyle.Width = 1.0;
            _centerLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            _centerLine.AllowUserInteraction = false;
            _centerLine.Value = 0;
            _centerLine.ShowInLegendBox = false;
            _centerLine.Behind = true;
            OwnerView.ConstantLines.Add(_centerLine);

            _curveSeries.LimitYToStackSegment = _centerLine.LimitYToStackSegment =  LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_curveSeries, this.LineWidth, this.LineColor);


            yAxisSeg.Title.Text = Title;
            // A correlation coefficient lies between -1 and 1, so the axis is fixed to that range.
            yAxisSeg.SetRange(-1, 1);
            _label = new ValueLabelLine(base.OwnerChart, _xAxis, yAxisSeg);
            _label.SetValueLabelStyle(LineColor);
            _label.SetHidden(LimitYToStackSegment);
            base.OwnerChart.volumeGridLines.Add(_label);

            this.IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);
            // The owner is focused before the series are built, after the constructor may have
            // shown a modal symbol dialog.
            base.OwnerChart.Focus();
            _xAxis = base.OwnerChart.xAxisMain;
            AddSeries();
        }

        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(_curveSeries);
            _curveSeries.Dispose();
            OwnerView.ConstantLines.Remove(_centerLine);
            _centerLine.Dispose();
            _label.Close();

            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY src)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY src = null)
        {
            return _coppockOffset;
        }

        /// <summary>
        /// Returns the calculated values of Correlation Coefficient. If Correlation Coefficient has not been calculated, an empty array is returned.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _curveSeries.GetYValues() };
        }

        internal double[] GetCorrelationCoefficient(double[] dataValues, double[] compSeries)
        {
            // copyData is used so that the raw length below is still taken from the caller's
            // input, even when the data comes from a source indicator or an OHLC field.
            double[] copyData = dataValues;
            int rawDataCount = dataValues.Length;
            indicatorOffset = 0;
            if (_source != null)
            {
                double[][] indVal = _source.GetIndicatorValues();
                if (_seriesIndex < 0 || (_seriesIndex + 1) > indVal.Length)
                {
                    _seriesIndex = 0;
                }
                copyData = indVal[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        copyData = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        copyData = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        copyData = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        copyData = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        copyData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        copyData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            double[] retval;
            // compSeries is the compared symbol's data and is used as given; it is not replaced by
            // a source indicator or field.
            retval = TechnicalAnalysisRoutines.CalculateCorrelationCoefficient(copyData, compSeries, PeriodCount);
            if (retval != null)
            {
                _coppockOffset = rawDataCount - retval.Length;
            }
            else
            {
                _coppockOffset = 0;
            }
            return retval;
        }

        internal void SetCorrelationCoefficientData(double[] timeValues, double[] coefficientValues)
        {
            _curveSeries.Clear();
            if (timeValues != null && coefficientValues != null)
            {
                double[] timeWithOffset = new double[coefficientValues.Length];
                for (int i = 0; i < coefficientValues.Length; i++)
                {
                    timeWithOffset[i] = timeValues[i + _coppockOffset + indicatorOffset];
                }
                _curveSeries.AddPoints(timeWithOffset, coefficientValues, false);
                
                _label.SetValue(coefficientValues[coefficientValues.Length - 1]);
            }
            else
            {
                _label.SetValue(Double.MaxValue);
            }
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            // Recalculating zoom and scroll can rescale the axis, so the fixed -1 to 1 range is
            // set again afterwards.
            yAxisSeg.SetRange(-1, 1);
        }

        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            _label.ConfigValueLabelType(type);
        }
    }
}
#pragma warning restore 1591
