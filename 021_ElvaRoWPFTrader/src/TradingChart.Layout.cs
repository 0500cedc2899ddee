/*
 * Builds the chart control's whole visual tree in code. The tree has a main grid with a settings
 * strip (search and time range buttons plus indicator, drawing tool, chart type and settings
 * menus), a chart grid, a license text, a toolbar button, a symbol search and a bar of time range
 * toggles. The fields keep each element so handlers elsewhere can reach it. Three helpers each
 * create one entry, append it to a parent that must already be assigned, and attach one handler
 * shared by all entries of that kind. Headers come from name-keyed tables for indicators and
 * drawing tools, and from index-based tables for chart types and appearance.
 */
using System.CodeDom.Compiler;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Becomes the control's Content. Its children, in order, are SettingsGrid, ChartGrid,
        /// WrongLicense, ShowToolbarButton, symbolSearch and TimeRangeBar; where children share a
        /// cell, later ones draw above earlier ones.
        /// </summary>
        internal System.Windows.Controls.Grid MainGrid;
        /// <summary>
        /// Holds SearchButton, TimeRangeButton and the four menus.
        /// </summary>
        internal System.Windows.Controls.Grid SettingsGrid;
        /// <summary>
        /// Click goes to OnEnableSymbolSearch.
        /// </summary>
        internal System.Windows.Controls.Button SearchButton;
        /// <summary>
        /// Click goes to OnEnableTimeBar.
        /// </summary>
        internal System.Windows.Controls.Button TimeRangeButton;

        /// <summary>
        /// Has a single top item, mainIndicatorItem, whose submenu receives every indicator entry.
        /// </summary>
        internal System.Windows.Controls.Menu indicatorMenu;
        /// <summary>
        /// Must be assigned before the first CreateIndicatorItem call, since each call appends to
        /// its Items.
        /// </summary>
        internal MenuItem mainIndicatorItem;
        /// <summary>
        /// Each indicator field holds the item whose Name equals the field name. All of them raise
        /// the same OnAddIndicatorClick, so that handler can only tell them apart through the
        /// sender. Submenu order follows the call order in InitializeComponent.
        /// </summary>
        internal MenuItem _BollingerBand;
        internal MenuItem _DonchianChannels;
        internal MenuItem _FractalChaosBands;
        internal MenuItem _HighLowBands;
        internal MenuItem _KeltnerChannels;
        internal MenuItem _MovingAverageEnvelopes;
        internal MenuItem _PrimeNumberBands;
        internal MenuItem _StandardErrorBands;
        internal MenuItem _STARC;
        internal MenuItem _ExponentialMovingAverage;
        internal MenuItem _SimpleMovingAverage;
        internal MenuItem _TriangularMovingAverage;
        internal MenuItem _TSMA;
        internal MenuItem _VIDYA;
        internal MenuItem _VariableMovingAverage;
        internal MenuItem _VWMA;
        internal MenuItem _WeightedMovingAverage;
        internal MenuItem _WWS;
        internal MenuItem _AccumulationDistribution;
        internal MenuItem _ChaikinMoneyFlow;
        internal MenuItem _ChaikinOscillator;
        internal MenuItem _EaseofMovement;
        internal MenuItem _EldersForceIndex;
        internal MenuItem _KlingerVolumeOscillator;
        internal MenuItem _MarketFacilitationIndex;
        internal MenuItem _MoneyFlowIndex;
        internal MenuItem _NegativeVolumeIndex;
        internal MenuItem _OnBalanceVolume;
        internal MenuItem _PositiveVolumeIndex;
        internal MenuItem _PriceVolumeTrend;
        internal MenuItem _TradeVolumeIndex;
        internal MenuItem _TwiggsMoneyFlow;
        internal MenuItem _Volume;
        internal MenuItem _VolumeOscillator;
        internal MenuItem _VolumeRateofChange;
        internal MenuItem _WilliamsAD;
        internal MenuItem _WVAD;
        internal MenuItem _AroonOscillator;
        internal MenuItem _AwesomeOscillator;
        internal MenuItem _BalanceofPower;
        internal MenuItem _CommodityChannelIndex;
        internal MenuItem _CenterofGravity;
        internal MenuItem _ChandeForecastOscillator;
        internal MenuItem _ChandeMomentumOscillator;
        internal MenuItem _CoppockCurve;
        internal MenuItem _DetrendedPriceOscillator;
        internal MenuItem _ElderRayIndex;
        internal MenuItem _ElderThermometerCustom;
        internal MenuItem _FractalChaosOscillator;
        internal MenuItem _IntradayMomentumIndex;
        internal MenuItem _MACD;
        internal MenuItem _MACDCustom;
        internal MenuItem _MomentumOscillator;
        internal MenuItem _PercentagePriceOscillator;
        internal MenuItem _PerformanceIndex;
        internal MenuItem _PrettyGoodOscillator;
        internal MenuItem _PrimeNumberOscillator;
        internal MenuItem _QStick;
        internal MenuItem _RainbowOscillator;
        internal MenuItem _RateofChange;
        internal MenuItem _RelativeStrengthIndex;
        internal MenuItem _StochasticMomentumIndex;
        internal MenuItem _StochasticOscillator;
        internal MenuItem _SmoothedStochastic;
        internal MenuItem _TrueStrengthIndex;
        internal MenuItem _UltimateOscillator;
        internal MenuItem _UltimateOscillatorST;
        internal MenuItem _WilliamsPercentRange;
        internal MenuItem _CorrelationCoefficient;
        internal MenuItem _Kurtosis;
        internal MenuItem _MedianPrice;
        internal MenuItem _Skewness;
        internal MenuItem _StandardDeviation;
        internal MenuItem _StandardError;
        internal MenuItem _TypicalPrice;
        internal MenuItem _WeightedClose;
        internal MenuItem _AccumulativeSwingIndex;
        internal MenuItem _AverageDirectionalIndex;
        internal MenuItem _Aroon;
        internal MenuItem _GopalakrishnanRangeIndex;
        internal MenuItem _IchimokuCloud;
        internal MenuItem _LinearRegression;
        internal MenuItem _ParabolicSAR;
        internal MenuItem _RandomWalkIndex;
        internal MenuItem _RAVI;
        internal MenuItem _SchaffTrendCycle;
        internal MenuItem _SchaffTrendCycleSignal;
        internal MenuItem _SQNTrend;
        internal MenuItem _Supertrend;
        internal MenuItem _SwingIndex;
        internal MenuItem _TripleExponentialAverage;
        internal MenuItem _VerticalHorizontalFilter;
        internal MenuItem _AverageTrueRange;
        internal MenuItem _ChaikinVolatility;
        internal MenuItem _EhlerFisherTransform;
        internal MenuItem _HighMinusLow;
        internal MenuItem _HistoricalVolatilityIndex;
        internal MenuItem _MassIndex;
        internal MenuItem _ZValue;
        internal MenuItem _OpenInterest;

        /// <summary>
        /// Has a single top item, mainItem, that receives every drawing tool entry.
        /// </summary>
        internal System.Windows.Controls.Menu drawingToolMenu;
        /// <summary>
        /// Must be assigned before the first CreateDrawingToolItem call.
        /// </summary>
        internal MenuItem mainItem;
        /// <summary>
        /// Each drawing tool field holds the item whose Name equals the field name, and all of them
        /// share miAddDrawingTool.
        /// </summary>
        internal MenuItem _Arrow;
        internal MenuItem _CrossLine;
        internal MenuItem _CycleLines;
        internal MenuItem _DateRange;
        internal MenuItem _ElliotWave;
        internal MenuItem _Ellipse;
        internal MenuItem _FibonacciArc;
        internal MenuItem _FibonacciExtension;
        internal MenuItem _FibonacciFan;
        internal MenuItem _FibonacciRetracements;
        internal MenuItem _FibonacciTimeZones;
        internal MenuItem _FlatTopBottom;
        internal MenuItem _FreehandAnnotation;
        internal MenuItem _HeadandShoulders;
        internal MenuItem _HorizontalLine;
        internal MenuItem _HorizontalRay;
        internal MenuItem _LinearRegressionD;
        internal MenuItem _ParallelChannel;
        internal MenuItem _Pitchfork;
        internal MenuItem _PlainText;
        internal MenuItem _PriceRange;
        internal MenuItem _Rectangle;
        internal MenuItem _SineWave;
        internal MenuItem _TextBox;
        internal MenuItem _TrendLine;
        internal MenuItem _Triangle;
        internal MenuItem _VerticalLine;
        internal MenuItem _XABCDPattern;

        /// <summary>
        /// Holds ChartTypeItem with four entries headed by ChartTypeHeaders[0] to [3], all routed
        /// to OnChartTypeSelect. ChartTypeHeaders must have at least four entries.
        /// </summary>
        internal System.Windows.Controls.Menu ChartTypeMenu;
        internal MenuItem ChartTypeItem;
        /// <summary>
        /// Holds settingsItem with eighteen entries taken by index from AppearanceHeaders, all
        /// routed to OnSelectAppearance. A shorter table makes the index step past its end and
        /// throw.
        /// </summary>
        internal System.Windows.Controls.Menu SettingsMenu;
        internal MenuItem settingsItem;

        /// <summary>
        /// Added to MainGrid right after SettingsGrid.
        /// </summary>
        internal System.Windows.Controls.Grid ChartGrid;
        /// <summary>
        /// Created with no text; whatever it shows is set elsewhere.
        /// </summary>
        internal TextBlock WrongLicense;
        /// <summary>
        /// Click goes to OnToolbarToggle.
        /// </summary>
        internal System.Windows.Controls.Button ShowToolbarButton;
        internal SymbolSearch symbolSearch;

        /// <summary>
        /// Receives the sixteen range toggles in creation order.
        /// </summary>
        internal StackPanel TimeRangeBar;
        /// <summary>
        /// Created from 50Y down to 1m, which is also their order in TimeRangeBar. Captions keep
        /// the case of the name, so "3M" and "10m" stay distinct.
        /// </summary>
        internal ToggleButton ButtonRange50Y;
        internal ToggleButton ButtonRange20Y;
        internal ToggleButton ButtonRange10Y;
        internal ToggleButton ButtonRange5Y;
        internal ToggleButton ButtonRange3Y;
        internal ToggleButton ButtonRange1Y;
        internal ToggleButton ButtonRange3M;
        internal ToggleButton ButtonRange1M;
        internal ToggleButton ButtonRange10D;
        internal ToggleButton ButtonRange5D;
        internal ToggleButton ButtonRange1D;
        internal ToggleButton ButtonRange12H;
        internal ToggleButton ButtonRange3H;
        internal ToggleButton ButtonRange1H;
        internal ToggleButton ButtonRange10m;
        internal ToggleButton ButtonRange1m;

        /// <summary>
        /// Builds the control's layout and connects its event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            MainGrid = new System.Windows.Controls.Grid { Name = "MainGrid" };
            Content = MainGrid;

            // The chart type menu's styles that ChangeChartTypeInternal looks up with FindResource
            // (which throws on a missing key), in their plainest form.
            foreach (string key in new[] { "ChartTypeMenuPrice", "ChartTypeMenuBar", "ChartTypeMenuLine", "ChartTypeMenuMountain" })
                Resources[key] = new Style(typeof(System.Windows.Controls.Menu));

            SettingsGrid = new System.Windows.Controls.Grid { Name = "SettingsGrid" };
            MainGrid.Children.Add(SettingsGrid);

            SearchButton = new System.Windows.Controls.Button { Name = "SearchButton" };
            SearchButton.Click += OnEnableSymbolSearch;
            SettingsGrid.Children.Add(SearchButton);

            TimeRangeButton = new System.Windows.Controls.Button { Name = "TimeRangeButton" };
            TimeRangeButton.Click += OnEnableTimeBar;
            SettingsGrid.Children.Add(TimeRangeButton);

            // Indicator menu
            indicatorMenu = new System.Windows.Controls.Menu { Name = "indicatorMenu" };
            SettingsGrid.Children.Add(indicatorMenu);
            mainIndicatorItem = new MenuItem { Name = "mainIndicatorItem" };
            indicatorMenu.Items.Add(mainIndicatorItem);

            _BollingerBand = CreateIndicatorItem("_BollingerBand");
            _DonchianChannels = CreateIndicatorItem("_DonchianChannels");
            _FractalChaosBands = CreateIndicatorItem("_FractalChaosBands");
            _HighLowBands = CreateIndicatorItem("_HighLowBands");
            _KeltnerChannels = CreateIndicatorItem("_KeltnerChannels");
            _MovingAverageEnvelopes = CreateIndicatorItem("_MovingAverageEnvelopes");
            _PrimeNumberBands = CreateIndicatorItem("_PrimeNumberBands");
            _StandardErrorBands = CreateIndicatorItem("_StandardErrorBands");
            _STARC = CreateIndicatorItem("_STARC");
            _ExponentialMovingAverage = CreateIndicatorItem("_ExponentialMovingAverage");
            _SimpleMovingAverage = CreateIndicatorItem("_SimpleMovingAverage");
            _TriangularMovingAverage = CreateIndicatorItem("_TriangularMovingAverage");
            _TSMA = CreateIndicatorItem("_TSMA");
            _VIDYA = CreateIndicatorItem("_VIDYA");
            _VariableMovingAverage = CreateIndicatorItem("_VariableMovingAverage");
            _VWMA = CreateIndicatorItem("_VWMA");
            _WeightedMovingAverage = CreateIndicatorItem("_WeightedMovingAverage");
            _WWS = CreateIndicatorItem("_WWS");
            _AccumulationDistribution = CreateIndicatorItem("_AccumulationDistribution");
            _ChaikinMoneyFlow = CreateIndicatorItem("_ChaikinMoneyFlow");
            _ChaikinOscillator = CreateIndicatorItem("_ChaikinOscillator");
            _EaseofMovement = CreateIndicatorItem("_EaseofMovement");
            _EldersForceIndex = CreateIndicatorItem("_EldersForceIndex");
            _KlingerVolumeOscillator = CreateIndicatorItem("_KlingerVolumeOscillator");
            _MarketFacilitationIndex = CreateIndicatorItem("_MarketFacilitationIndex");
            _MoneyFlowIndex = CreateIndicatorItem("_MoneyFlowIndex");
            _NegativeVolumeIndex = CreateIndicatorItem("_NegativeVolumeIndex");
            _OnBalanceVolume = CreateIndicatorItem("_OnBalanceVolume");
            _PositiveVolumeIndex = CreateIndicatorItem("_PositiveVolumeIndex");
            _PriceVolumeTrend = CreateIndicatorItem("_PriceVolumeTrend");
            _TradeVolumeIndex = CreateIndicatorItem("_TradeVolumeIndex");
            _TwiggsMoneyFlow = CreateIndicatorItem("_TwiggsMoneyFlow");
            _Volume = CreateIndicatorItem("_Volume");
            _VolumeOscillator = CreateIndicatorItem("_VolumeOscillator");
            _VolumeRateofChange = CreateIndicatorItem("_VolumeRateofChange");
            _WilliamsAD = CreateIndicatorItem("_WilliamsAD");
            _WVAD = CreateIndicatorItem("_WVAD");
            _AroonOscillator = CreateIndicatorItem("_AroonOscillator");
            _AwesomeOscillator = CreateIndicatorItem("_AwesomeOscillator");
            _BalanceofPower = CreateIndicatorItem("_BalanceofPower");
            _CommodityChannelIndex = CreateIndicatorItem("_CommodityChannelIndex");
            _CenterofGravity = CreateIndicatorItem("_CenterofGravity");
            _ChandeForecastOscillator = CreateIndicatorItem("_ChandeForecastOscillator");
            _ChandeMomentumOscillator = CreateIndicatorItem("_ChandeMomentumOscillator");
            _CoppockCurve = CreateIndicatorItem("_CoppockCurve");
            _DetrendedPriceOscillator = CreateIndicatorItem("_DetrendedPriceOscillator");
            _ElderRayIndex = CreateIndicatorItem("_ElderRayIndex");
            _ElderThermometerCustom = CreateIndicatorItem("_ElderThermometerCustom");
            _FractalChaosOscillator = CreateIndicatorItem("_FractalChaosOscillator");
            _IntradayMomentumIndex = CreateIndicatorItem("_IntradayMomentumIndex");
            _MACD = CreateIndicatorItem("_MACD");
            _MACDCustom = CreateIndicatorItem("_MACDCustom");
            _MomentumOscillator = CreateIndicatorItem("_MomentumOscillator");
            _PercentagePriceOscillator = CreateIndicatorItem("_PercentagePriceOscillator");
            _PerformanceIndex = CreateIndicatorItem("_PerformanceIndex");
            _PrettyGoodOscillator = CreateIndicatorItem("_PrettyGoodOscillator");
            _PrimeNumberOscillator = CreateIndicatorItem("_PrimeNumberOscillator");
            _QStick = CreateIndicatorItem("_QStick");
            _RainbowOscillator = CreateIndicatorItem("_RainbowOscillator");
            _RateofChange = CreateIndicatorItem("_RateofChange");
            _RelativeStrengthIndex = CreateIndicatorItem("_RelativeStrengthIndex");
            _StochasticMomentumIndex = CreateIndicatorItem("_StochasticMomentumIndex");
            _StochasticOscillator = CreateIndicatorItem("_StochasticOscillator");
            _SmoothedStochastic = CreateIndicatorItem("_SmoothedStochastic");
            _TrueStrengthIndex = CreateIndicatorItem("_TrueStrengthIndex");
            _UltimateOscillator = CreateIndicatorItem("_UltimateOscillator");
            _UltimateOscillatorST = CreateIndicatorItem("_UltimateOscillatorST");
            _WilliamsPercentRange = CreateIndicatorItem("_WilliamsPercentRange");
            _CorrelationCoefficient = CreateIndicatorItem("_CorrelationCoefficient");
            _Kurtosis = CreateIndicatorItem("_Kurtosis");
            _MedianPrice = CreateIndicatorItem("_MedianPrice");
            _Skewness = CreateIndicatorItem("_Skewness");
            _StandardDeviation = CreateIndicatorItem("_StandardDeviation");
            _StandardError = CreateIndicatorItem("_StandardError");
            _TypicalPrice = CreateIndicatorItem("_TypicalPrice");
            _WeightedClose = CreateIndicatorItem("_WeightedClose");
            _AccumulativeSwingIndex = CreateIndicatorItem("_AccumulativeSwingIndex");
            _AverageDirectionalIndex = CreateIndicatorItem("_AverageDirectionalIndex");
            _Aroon = CreateIndicatorItem("_Aroon");
            _GopalakrishnanRangeIndex = CreateIndicatorItem("_GopalakrishnanRangeIndex");
            _IchimokuCloud = CreateIndicatorItem("_IchimokuCloud");
            _LinearRegression = CreateIndicatorItem("_LinearRegression");
            _ParabolicSAR = CreateIndicatorItem("_ParabolicSAR");
            _RandomWalkIndex = CreateIndicatorItem("_RandomWalkIndex");
            _RAVI = CreateIndicatorItem("_RAVI");
            _SchaffTrendCycle = CreateIndicatorItem("_SchaffTrendCycle");
            _SchaffTrendCycleSignal = CreateIndicatorItem("_SchaffTrendCycleSignal");
            _SQNTrend = CreateIndicatorItem("_SQNTrend");
            _Supertrend = CreateIndicatorItem("_Supertrend");
            _SwingIndex = CreateIndicatorItem("_SwingIndex");
            _TripleExponentialAverage = CreateIndicatorItem("_TripleExponentialAverage");
            _VerticalHorizontalFilter = CreateIndicatorItem("_VerticalHorizontalFilter");
            _AverageTrueRange = CreateIndicatorItem("_AverageTrueRange");
            _ChaikinVolatility = CreateIndicatorItem("_ChaikinVolatility");
            _EhlerFisherTransform = CreateIndicatorItem("_EhlerFisherTransform");
            _HighMinusLow = CreateIndicatorItem("_HighMinusLow");
            _HistoricalVolatilityIndex = CreateIndicatorItem("_HistoricalVolatilityIndex");
            _MassIndex = CreateIndicatorItem("_MassIndex");
            _ZValue = CreateIndicatorItem("_ZValue");
            _OpenInterest = CreateIndicatorItem("_OpenInterest");

            // Drawing tool menu
            drawingToolMenu = new System.Windows.Controls.Menu { Name = "drawingToolMenu" };
            SettingsGrid.Children.Add(drawingToolMenu);
            mainItem = new MenuItem { Name = "mainItem" };
            drawingToolMenu.Items.Add(mainItem);

            _Arrow = CreateDrawingToolItem("_Arrow");
            _CrossLine = CreateDrawingToolItem("_CrossLine");
            _CycleLines = CreateDrawingToolItem("_CycleLines");
            _DateRange = CreateDrawingToolItem("_DateRange");
            _ElliotWave = CreateDrawingToolItem("_ElliotWave");
            _Ellipse = CreateDrawingToolItem("_Ellipse");
            _FibonacciArc = CreateDrawingToolItem("_FibonacciArc");
            _FibonacciExtension = CreateDrawingToolItem("_FibonacciExtension");
            _FibonacciFan = CreateDrawingToolItem("_FibonacciFan");
            _FibonacciRetracements = CreateDrawingToolItem("_FibonacciRetracements");
            _FibonacciTimeZones = CreateDrawingToolItem("_FibonacciTimeZones");
            _FlatTopBottom = CreateDrawingToolItem("_FlatTopBottom");
            _FreehandAnnotation = CreateDrawingToolItem("_FreehandAnnotation");
            _HeadandShoulders = CreateDrawingToolItem("_HeadandShoulders");
            _HorizontalLine = CreateDrawingToolItem("_HorizontalLine");
            _HorizontalRay = CreateDrawingToolItem("_HorizontalRay");
            _LinearRegressionD = CreateDrawingToolItem("_LinearRegressionD");
            _ParallelChannel = CreateDrawingToolItem("_ParallelChannel");
            _Pitchfork = CreateDrawingToolItem("_Pitchfork");
            _PlainText = CreateDrawingToolItem("_PlainText");
            _PriceRange = CreateDrawingToolItem("_PriceRange");
            _Rectangle = CreateDrawingToolItem("_Rectangle");
            _SineWave = CreateDrawingToolItem("_SineWave");
            _TextBox = CreateDrawingToolItem("_TextBox");
            _TrendLine = CreateDrawingToolItem("_TrendLine");
            _Triangle = CreateDrawingToolItem("_Triangle");
            _VerticalLine = CreateDrawingToolItem("_VerticalLine");
            _XABCDPattern = CreateDrawingToolItem("_XABCDPattern");

            // Chart type menu
            ChartTypeMenu = new System.Windows.Controls.Menu { Name = "ChartTypeMenu" };
            SettingsGrid.Children.Add(ChartTypeMenu);
            ChartTypeItem = new MenuItem { Name = "ChartTypeItem" };
            ChartTypeMenu.Items.Add(ChartTypeItem);
            for (int i = 0; i < 4; i++)
            {
                MenuItem item = new MenuItem { Header = ChartTypeHeaders[i] };
                item.Click += OnChartTypeSelect;
                ChartTypeItem.Items.Add(item);
            }

            // Settings menu
            SettingsMenu = new System.Windows.Controls.Menu { Name = "SettingsMenu" };
            SettingsGrid.Children.Add(SettingsMenu);
            settingsItem = new MenuItem { Name = "settingsItem" };
            SettingsMenu.Items.Add(settingsItem);
            for (int i = 0; i < 18; i++)
            {
                MenuItem item = new MenuItem { Header = AppearanceHeaders[i] };
                item.Click += OnSelectAppearance;
                settingsItem.Items.Add(item);
            }

            ChartGrid = new System.Windows.Controls.Grid { Name = "ChartGrid" };
            MainGrid.Children.Add(ChartGrid);

            WrongLicense = new TextBlock { Name = "WrongLicense" };
            MainGrid.Children.Add(WrongLicense);

            ShowToolbarButton = new System.Windows.Controls.Button { Name = "ShowToolbarButton" };
            ShowToolbarButton.Click += OnToolbarToggle;
            MainGrid.Children.Add(ShowToolbarButton);

            symbolSearch = new SymbolSearch { Name = "symbolSearch" };
            MainGrid.Children.Add(symbolSearch);

            // Time range bar
            TimeRangeBar = new StackPanel { Name = "TimeRangeBar" };
            MainGrid.Children.Add(TimeRangeBar);

            ButtonRange50Y = CreateRangeButton("ButtonRange50Y");
            ButtonRange20Y = CreateRangeButton("ButtonRange20Y");
            ButtonRange10Y = CreateRangeButton("ButtonRange10Y");
            ButtonRange5Y = CreateRangeButton("ButtonRange5Y");
            ButtonRange3Y = CreateRangeButton("ButtonRange3Y");
            ButtonRange1Y = CreateRangeButton("ButtonRange1Y");
            ButtonRange3M = CreateRangeButton("ButtonRange3M");
            ButtonRange1M = CreateRangeButton("ButtonRange1M");
            ButtonRange10D = CreateRangeButton("ButtonRange10D");
            ButtonRange5D = CreateRangeButton("ButtonRange5D");
            ButtonRange1D = CreateRangeButton("ButtonRange1D");
            ButtonRange12H = CreateRangeButton("ButtonRange12H");
            ButtonRange3H = CreateRangeButton("ButtonRange3H");
            ButtonRange1H = CreateRangeButton("ButtonRange1H");
            ButtonRange10m = CreateRangeButton("ButtonRange10m");
            ButtonRange1m = CreateRangeButton("ButtonRange1m");
        }

        /// <summary>
        /// Creates one indicator entry under mainIndicatorItem and routes its click to the shared
        /// OnAddIndicatorClick.
        /// </summary>
        private MenuItem CreateIndicatorItem(string name)
        {
            // The name is both the item's Name and the key into IndicatorHeaders, so field name,
            // Name and header key must stay spelled alike.
            MenuItem item = new MenuItem { Name = name, Header = IndicatorHeaders[name] };
            // One shared handler serves every indicator item.
            item.Click += OnAddIndicatorClick;
            // Appending means the submenu lists items in call order. This needs mainIndicatorItem
            // already set, or the call fails with a null reference.
            mainIndicatorItem.Items.Add(item);
            // Returned so the caller can store the item in its matching field.
            return item;
        }

        /// <summary>
        /// Creates one drawing tool entry under mainItem and wires it to the shared
        /// miAddDrawingTool.
        /// </summary>
        private MenuItem CreateDrawingToolItem(string name)
        {
            // The same name-as-key rule applies here, against DrawingToolHeaders.
            MenuItem item = new MenuItem { Name = name, Header = DrawingToolHeaders[name] };
            // One shared handler serves every drawing tool item.
            item.Click += miAddDrawingTool;
            // Needs mainItem already set. Items are appended in call order.
            mainItem.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Creates one toggle in TimeRangeBar that is handled by the shared buttonRange_Click.
        /// </summary>
        private ToggleButton CreateRangeButton(string name)
        {
            // A ToggleButton stays checked after a click. Whatever keeps only one range active has
            // to happen in the click handler, because nothing here groups the buttons.
            // The caption is the range in the name ("ButtonRange50Y" shows "50Y"); the time range
            // button shows the caption of the chosen one.
            ToggleButton button = new ToggleButton { Name = name, Content = name.Substring("ButtonRange".Length) };
            // All sixteen toggles raise this one handler, which sees the clicked button as the
            // sender.
            button.Click += buttonRange_Click;
            // Appending needs TimeRangeBar already created; the first call puts 50Y first and the
            // last puts 1m last.
            TimeRangeBar.Children.Add(button);
            // Returned so the caller can store the button in its ButtonRange field.
            return button;
        }
    }
}
