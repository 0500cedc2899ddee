using ElvaRo.Licensing;

using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader
{
	#region DataAwareControl BETA

	#region TradingChart

	/// <summary>
	/// TradingChart is a component that is able to display trading data, such as stock prices in OHLC format.
	/// </summary>
	public partial class TradingChart : DataAwareControl
    {
		#region Public properties

        /// <summary>
        /// Allows zooming the chart.<br />
        /// Applies to left / right mouse button zoom, and mouse wheel.
        /// </summary>
        [Description("Allows zooming the _chart. Applies to left / right mouse button zoom, and mouse wheel.")]
        [DefaultValue(true)]
        public bool ZoomingEnabled
        {
            get
            {
                return _zoomingEnabled;
            }
            set
            {
                this._zoomingEnabled = value;

                // Only the mouse buttons currently mapped to Zoom are changed, so a button set to
                // pan keeps panning when zooming is turned off.
                if (!value)
                {
                    _viewXY.ZoomPanOptions.WheelZooming = Charting.WheelZooming.None;
                    if (ZoomPanLeftButtonAction == ZoomPanMouseButtonAction.Zoom)
                        _viewXY.ZoomPanOptions.DevicePrimaryButtonAction = Charting.UserInteractiveDeviceButtonAction.None;
                    if (ZoomPanRightButtonAction == ZoomPanMouseButtonAction.Zoom)
                        _viewXY.ZoomPanOptions.DeviceSecondaryButtonAction = Charting.UserInteractiveDeviceButtonAction.None;
                }
                else
                {
                    // Re-enabling restores horizontal wheel zoom and gives rectangle zoom back to
                    // the buttons mapped to Zoom.
                    _viewXY.ZoomPanOptions.WheelZooming = Charting.WheelZooming.DefaultHorizontal;
                    if (ZoomPanLeftButtonAction == ZoomPanMouseButtonAction.Zoom)
                        _viewXY.ZoomPanOptions.DevicePrimaryButtonAction = Charting.UserInteractiveDeviceButtonAction.Zoom;
                    if (ZoomPanRightButtonAction == ZoomPanMouseButtonAction.Zoom)
                        _viewXY.ZoomPanOptions.DeviceSecondaryButtonAction = Charting.UserInteractiveDeviceButtonAction.Zoom;
                }
            }
        }

        /// <summary>
        /// Empty space in pixels left above and below the trading data when calling ZoomToFit() -method.<br />
        /// Does not apply to mouse zooming.
        /// </summary>
        [Description("Empty space in pixels left above and below the trading data when calling ZoomToFit() -method. Does not apply to mouse zooming.")]
        [DefaultValue(typeof(Int32), "0")]
        public int ZoomToFitVerticalPadding
        {
            get
            {
                return _zoomToFitVerticalPadding;
            }
            set
            {
                this._zoomToFitVerticalPadding = value;
                // Assigning the padding runs ZoomToFit at once, so setting this property also
                // changes the current view.
                this.ZoomToFit();
            }
        }

        /// <summary>
        /// Symbol of Security, e.g. "AAPL"
        /// </summary>
        [Description("Symbol of Security, e.g. \"AAPL\"")]
        [DefaultValue("AAPL")]
        public string Symbol
        {
            get
            {
                return _symbol;
            }
            set
            {
                // Assigning the symbol only stores it and does not load any data.
                _symbol = value;
            }
        }

        /// <summary>
        /// Controls which trading data provider should be used.
        /// </summary>
        [Description("Controls which trading data provider should be used.")]
        [DefaultValue(DataProvider.AlphaVantage)]
        public DataProvider DataProvider
        {
            get
            {
                return _dataProvider;
            }
            set
            {
                _dataProvider = value;
                // The provider is applied to the chart and is also copied to Definitions, which
                // keeps the two in step.
                this.SetProvider(value, null);
                Definitions.dataProvider = value;

                // Only these two providers show a notice; any other value shows none.
                if (value == DataProvider.AlphaVantage)
                    UnlockService("https://www.alphavantage.co/doc/#api-intelligence");
                else if (value == DataProvider.InteractiveBrokers)
                    UnlockService("https://www.interactivebrokers.com/api/doc.html");
            }
        }

        /// <summary>
        /// Set in which data string format (json, csv) the pre-defined provider returns data.
        /// </summary>
        [Description("Set in which data string format (json, csv) the pre-defined provider returns data.")]
        [DefaultValue(DataRequestType.Json)]
        public DataRequestType DataRequestType
        {
            get
            {
                return _dataRequestType;
            }
            set
            {
                _dataRequestType = value;
                // The format is kept both here and in Definitions; assigning it does not request
                // data.
                Definitions.dataRequestType = value;
            }
        }

        /// <summary>
        /// Aggreation mode (data grouping mode)
        /// </summary>
        [Description("Aggreation mode (data grouping mode)")]
        [DefaultValue(DataAggregationMode.None)]
        public DataAggregationMode AggregationMode
        {
            get
            {
                return _aggregationMode;
            }
            set
            {
                // Assigning the mode only stores it and does not regroup data already shown.
                _aggregationMode = value;
            }
        }

        /// <summary>
        /// Price chart type
        /// </summary>
        [Description("Price _chart type")]
        [DefaultValue(PriceChartType.CandleSticks)]
        public PriceChartType PriceChartType
        {
            get
            {
                return _priceChartType;
            }
            set
            {
                _priceChartType = value;
                setChartType(value);
            }
        }

        /// <summary>
        /// The type of the price axis. Affects only the main price axis. Indicators are unaffected.
        /// </summary>
        [Description("The type of the price axis. Affects only the main price axis. Indicators are unaffected.")]
        [DefaultValue(AxisType.Price)]
        public AxisType PriceAxisType
        {
            get
            {
                return _priceAxisType;
            }
            set
            {
                _priceAxisType = value;
                setAxisType(value);
            }
        }

        /// <summary>
        /// The type of the price axis. Affects only the main price axis. Indicators are unaffected.
        /// </summary>
        [Description("The type of the price axis. Affects only the main price axis. Indicators are unaffected.")]
        [DefaultValue(typeof(double), "10.0")]
        public double LogarithmicBase
        {
            get
            {
                return _logarithmicBase;
            }
            set
            {
                // Bases of 1 or less are replaced with 1.1, because a logarithm base must be
                // greater than 1. For example, 0.5 and 1 both become 1.1, while 2 stays 2.
                _logarithmicBase = (value <= 1) ? 1.1 : value;
                _priceAxis.LogBase = _logarithmicBase;
            }
        }

        /// <summary>
        /// Configures the label marking the latest Close-value.
        /// </summary>
        [Description("Configures the label marking the latest Close-value.")]
        [DefaultValue(ValueLabelType.LabelAndLine)]
        public ValueLabelType LatestCloseLabel
        {
            get
            {
                return this._latestCloseLabel;
            }
            set
            {
                this._latestCloseLabel = value;
                // The update calls around this edit let the chart apply the label change as one
                // update.
                this.BeginUpdate();
                this._mainIndicatorPane.SetValueLabelType(value);
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Gets or sets if all Drawing Tools should be automatically cleared and disposed when new trading data is loaded to the chart.
        /// </summary>
        [Description("Gets or sets if all Drawing Tools should be automatically cleared and disposed when new trading data is loaded to the _chart.")]
        [DefaultValue(ClearDrawingTools.NewDataAndTimeRange)]
        public ClearDrawingTools AutoClearDrawingTools
        {
            get
            {
                return _autoClearDrawingTools;
            }
            set
            {
                this._autoClearDrawingTools = value;
            }
        }

        /// <summary>
        /// OHLC data is automatically packed if data values are starting to overlap each other.<br />
        /// Increases performance, but may decrease accuracy.
        /// </summary>
        [Description("OHLC data is automatically packed if data values are starting to overlap each other. Increases performance, but may decrease accuracy.")]
        [DefaultValue(false)]
        public bool DataPacking
        {
            get
            {
                return _dataPacking;
            }
            set
            {
                this._dataPacking = value;
                this._stockSeries.Packing = _dataPacking ? Charting.StockSeriesPacking.On : Charting.StockSeriesPacking.Off;
            }
        }

        /// <summary>
        /// Indicator is clipped outside the main segment, and is not shown on segment indicators.
        /// </summary>
        [Description("Indicator is clipped outside the main segment, and is not shown on segment indicators.")]
        [DefaultValue(true)]
        public bool LimitOhlcDataToStackSegment
        {
            get
            {
                return _limitOhlcDataToStackSegment;
            }
            set
            {
                this._limitOhlcDataToStackSegment = value;

                // The update calls around these edits let the chart apply all four changes
                // together.
                this.BeginUpdate();
                // This chained assignment gives the same value to all three series.
                _highLowSeries.LimitYToStackSegment =
                _stockSeries.LimitYToStackSegment =
                _lineSeries.LimitYToStackSegment = value;
                this._mainIndicatorPane.SetVisibilityOfYOutofBoundsValue(value);
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Allows data cursor to track the visible Ohlc-data.<br />
        /// When disabled, cursor can still track technical indicators.
        /// </summary>
        [Description("Allows data cursor to track the visible Ohlc-data. When disabled, cursor can still track technical indicators.")]
        [DefaultValue(true)]
        public bool TrackOhlcData
        {
            get
            {
                return _trackOhlcData;
            }
            set
            {
                this._trackOhlcData = value;

                // The update calls around these edits let the chart apply the cursor changes
                // together.
                this.BeginUpdate();
                this._lineSeries.CursorTrackEnabled = value;
                this.DataCursor._trackOhlc = value;
                // The cursor is moved to the current mouse location so the change shows without
                // waiting for the next mouse move. PointToClient turns screen coordinates into
                // coordinates of this control.
                this.DataCursor.SetPositionFromPoint(this.PointToClient(Control.MousePosition));
                this.EndUpdate();
            }
        }
		#endregion

		#region Deployment
        /// <summary>
        /// Sets the deployment key for charts that need deployment key.
        /// </summary>
        /// <param name="deploymentKey"> Deployment key supplied with commercial distribution.</param>       
        public static void SetDeploymentKey(string deploymentKey)
        {
            //throw if string is not deployable.
            if (!(String.IsNullOrEmpty(deploymentKey))
                && !LicenseChecker.IsDeployable(deploymentKey))
            {
                throw new ArgumentException("Invalid deployment key.");
            }
            // This line is reached for a valid key and also for a null or empty key, which is
            // stored without checking. The field is static, so the key applies to every chart in
            // the process.
            strDeploymentKey = deploymentKey;
        }
		#endregion

		#region Protected methods

		/// <summary>
        /// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are disposed only when disposing is true, that is, from Dispose()
			// rather than from the finalizer. base.Dispose always runs.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
	#endregion

	#endregion
}
