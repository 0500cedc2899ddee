using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WPF.Charting;
using System.Windows;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Properties;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{    
    /// <summary>
    /// Base class for all other indicators.
    /// </summary>
    public class Indicator : VisualObject
    {             
        #region dependency properties

        /// <summary>
        /// ID property.
        /// </summary>
        public static readonly DependencyProperty IDProperty = 
            DependencyProperty.Register(Strings.ID, typeof(string), typeof(Indicator), new PropertyMetadata((
                        System.Guid.NewGuid()).ToString(), OnIDChanged));
                 

        /// <summary>
        /// Title property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = 
            DependencyProperty.Register(Strings.Title, typeof(string), typeof(Indicator), new PropertyMetadata(Strings.Indicator, OnTitleChanged));
    
        /// <summary>
        /// ValueLabelStyle property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelStyleProperty =
            DependencyProperty.Register(Strings.ValueLabelStyle, typeof(ValueLabelType), typeof(Indicator), new PropertyMetadata(ValueLabelType.LabelAndLine, OnValueLabelStyleChanged));

        #endregion

        #region public fields
        /// <summary>
        /// ID string for the indicator.
        /// </summary>
        [Description("ID string for the indicator")]
        public string ID { get { return (string)GetValue(IDProperty); } set { SetValue(IDProperty, value); } }
        

        /// <summary>
        /// Indicator title shown in the data cursor box and in the indicator's segment in case the indicator is drawn below the main chart.
        /// </summary>
        [Description("Indicator title shown in the data cursor box and in the indicator's segment in case the indicator is drawn below the main chart.")]
        [DefaultValue(DefaultIndicatorTitle)]
        public string Title { get { return (string)GetValue(TitleProperty);} set { SetValue(TitleProperty, value); } }

        /// <summary>
        /// Configures the label marking the latest indicator value.
        /// </summary>
        [Description("Configures the label marking the latest indicator value.")]
        [DefaultValue(ValueLabelType.LabelAndLine)]
        public ValueLabelType ValueLabelStyle 
        { get { return (ValueLabelType)GetValue(ValueLabelStyleProperty); } set { SetValue(ValueLabelStyleProperty, value); } }

        #endregion

        #region internal fields (accessible within the dll)
        internal TradingChart OwnerChart;                      //The instance of the chart that owns the indicator.       
        internal ElvaRo.WPF.Charting.Views.ViewXY.ViewXY OwnerView;   //The view in which the indicator's charted in
        internal bool IsInitialized;                            //Indicator initialization status.        
        internal Indicator _source;                             //The indicator providing values to the indicator (if any)
        internal OhlcField? _ohlcField;                         //The price field when the indicator receives values directly from the OHLC-data.
        internal int _seriesIndex;                              //The LineSeries containing the proper source data.
        internal int indicatorOffset;                           //The offset for the calculated indicator values (if the source indicator generates any).

        #endregion

        /// <summary>
        /// Feeds only the DefaultValue attribute on Title. The runtime default comes from the
        /// TitleProperty metadata.
        /// </summary>
        private const string DefaultIndicatorTitle = "Indicator";

        #region constructor
        /// <summary>
        /// Default constructor for the Indicator class
        /// </summary>
        /// <param name="ownerChart">TradingChart instance</param>
        /// <param name="ownerView">ViewXY instance containing the indicator.</param>
        public Indicator(TradingChart ownerChart, ViewXY ownerView)
        {
            OwnerChart = ownerChart;
            OwnerView = ownerView;            
            ID = System.Guid.NewGuid().ToString();
        }
        #endregion

        #region internal methods (accessible within the dll)
        
        /// <summary>
        /// Binds an indicator that was built without a chart. Overrides call this first, since
        /// their setup reads OwnerChart and OwnerView.
        /// </summary>
        internal virtual void CompleteWithChart(TradingChart chart)
        {
            OwnerChart = chart;
            OwnerView = chart.ViewXY1;
        }

        /// <summary>
        /// Runs func inside a BeginUpdate/EndUpdate pair so the chart handles its changes as one
        /// batch. Before initialization func is skipped, but the pair is still issued whenever a
        /// chart exists.
        /// </summary>
        internal void Begin_InternalChange(Action func)
        {
            bool chartNotNull = OwnerChart != null;            
              
            if (chartNotNull)
            {
                OwnerChart.BeginUpdate();
            }

            if (IsInitialized)
            {
                func(); 
            }         
            
            if (chartNotNull)
            {
                OwnerChart.EndUpdate();
            }
        }

        #endregion

        #region protected methods
        /// <summary>
        /// Updates indicator.
        /// </summary>
        /// <param name="flags">Flags that define the nature of the update.</param>
        protected void Update(IndicatorUpdateFlags flags)
        {
            if (OwnerChart != null)
            {
                OwnerChart.AddIndicatorsAndCommitChanges(new List<Indicator>() { this }, flags);   
            }
        }

        #endregion

        #region internal virtual methods

        /// <summary>
        /// Dependents of this indicator are handled before it is disposed. Segment indicators are
        /// queued for source restoration with a forced update, and overlays are simply detached.
        /// </summary>
        internal virtual void OnRemove()
        {
            foreach (var indicator in OwnerChart.Indicators)
            {
                if (indicator.GetSourceIndicator() != this)
                {
                    continue;
                }

                // While set, SignalDataChange queues dependents instead of recalculating them. It
                // is set only if some dependent exists, and it is always cleared after disposal.
                OwnerChart.IsRemovingIndicator = true;

                if (indicator is SegmentIndicator)
                {      
                    OwnerChart.mainIndicatorSeries.Add(indicator);
                    OwnerChart.split.Add(true);  //Force an update in RestoreSources.
                }
                else
                {
                    indicator.SetSource(null); //Overlay indicator - don't add to list.
                }
            }
                        
            OwnerChart.RemoveAndDisposeIndicator(this);
            OwnerChart.IsRemovingIndicator = false;                        
        }

        /// <summary>
        /// Defaults for indicators drawn in the main segment starting at their first point.
        /// Indicators that need other values override these.
        /// </summary>
        internal virtual int GetVisibleSegmentIndex()
        {
            return 0;
        }
        
        internal virtual int GetFirstPointIndex(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            return 0;
        }

        internal virtual string GetSeriesTitle(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series)
        {
            return Strings.Indicator;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Gets the source indicator for the indicator.
        /// </summary>
        /// <returns>The source indicator if it exists, otherwise null.</returns>
        public Indicator GetSourceIndicator()
        {
            return _source;
        }

        /// <summary>
        /// Gets the source OHLC field of the indicator.
        /// </summary>
        /// <returns>Returns the source OHLC field of the indicator.</returns>
        public OhlcField? GetSourceField()
        {
            return _ohlcField;
        }

        /// <summary>
        /// Sets the indicator source. An indicator can either receive its source from another indicator or from the OHLC-data.
        /// </summary>
        /// <param name="indicator">Indicator to be used as a source.</param>
        /// <param name="seriesIndex">Indicator series to be used as the source. (Only one indicator series is supported at the moment.)</param>
        public void SetSource(Indicator indicator, int seriesIndex = 0)
        {
            // Walks the chain upward from the proposed source, and reaching this indicator means a
            // cycle. For example, if A reads B and B reads C, then C.SetSource(A) visits A, then
            // B, whose source is C, so the source is rejected.
            bool circularReference = false;

            //Prevent circular references.
            if (indicator != null)
            {
                var parent = indicator;

                while (parent._source != null)
                {
                    if (parent._source == this)
                    {
                        circularReference = true;
                        break;
                    }

                    parent = parent._source;
                }
            }

            //Force no data source in some cases.
            if (this is CustomOverlay || this is CustomStudy)
            {
                this._source = null;
            }
            else if (this is OpenInterest)
            {
                this._source = null;
            }
            else if (indicator == this)
            {
                this._source = null;
            }
            else if (circularReference)
            {
                this._source = null;
                // The circular source is dropped rather than kept, and the user is told.
                OwnerChart.ShowLicenseError(Strings.ExceptionSourceCircularReference);
            }
            else
            {
                this._source = indicator;
            }
                              
            // Runs for every branch, so even a rejected source leaves the indicator with neither
            // an indicator nor a field source.
            _ohlcField = null;
            _seriesIndex = seriesIndex;

            // Recalculated even when the source was rejected.
            Update(IndicatorUpdateFlags.Data);
        }
                
        /// <summary>
        /// Sets the indicator source. An indicator can either receive its source from another indicator or from the OHLC-data.
        /// </summary>
        /// <param name="ohlcField">The OHLC-field to be used as the indicator source.</param>
        public void SetSource(OhlcField ohlcField)
        {
            // Custom indicators keep their current source. The refusal is only written to the
            // console, and no recalculation happens.
            if (this is CustomOverlay || this is CustomStudy)
            {
                System.Console.WriteLine(Strings.CalculateFromDatasourceErr);
                return;
            }            
            // Indicator and field sources are exclusive, so setting one clears the other.
            this._source = null;
            _ohlcField = ohlcField;
            _seriesIndex = 0;

            Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Returns the calculated indicator values as double arrays. This method should be called only
        /// after the data has been entered and the indicator has been calculated.
        /// </summary>
        /// <returns>A vector containing the calculated indicator values as doubles.</returns>
        public virtual double[][] GetIndicatorValues()
        {
            // Indicators without calculated series return null.
            return null;
        }

        /// <summary>
        /// Called on every indicator after one redraws, and only indicators whose source is the
        /// changed one react.
        /// </summary>
        internal void SignalDataChange(Indicator indicator)
        {            
            if (this._source == indicator)
            {
                // During removal the update is deferred to the chart's queue, with no
                // forced-update flag, instead of running now.
                if (OwnerChart.IsRemovingIndicator)
                {
                    OwnerChart.mainIndicatorSeries.Add(this);
                    OwnerChart.split.Add(false);
                }
                else
                {
                    OwnerChart.AddIndicatorsAndCommitChanges(new List<Indicator>() { this }, IndicatorUpdateFlags.Data);
                }               
            }
        }
        #endregion

        #region virtual methods
        
        internal virtual void SetValueLabelStyle(ValueLabelType newStyle) { }

        #endregion

        #region private methods

        private static void OnIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {                       
            //No update performed per design        
        }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (Indicator)d;
            var owner = indicator.OwnerChart;

            //The indicator has not been colled within a chart yet.
            if (owner == null)
            {
                return;
            }

            // Title changes need only an appearance refresh, not a recalculation.
            indicator.Update(IndicatorUpdateFlags.Appearance);

        }

        private static void OnValueLabelStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (Indicator)d;
            var owner = indicator.OwnerChart;

            //The indicator has not been colled within a chart yet.
            if (owner == null)
            {
                return;
            }

            // Applied directly to the indicator's label without a chart update.
            indicator.SetValueLabelStyle((ValueLabelType)e.NewValue);     
        }

        #endregion
    }
}
