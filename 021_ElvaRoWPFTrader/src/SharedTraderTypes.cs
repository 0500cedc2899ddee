// The WPF trader takes its chart-free types (OhlcData, SecurityInfo, IntradayInfo, the enums of
// Trader.cs, Definitions, AppearanceSettings, the routines and the data providers) from the one
// copy in 014_ElvaRoWinFormsTrader, which the project links in under that part's namespaces.
global using ElvaRo.WinForms.Trader;
global using ElvaRo.WinForms.Trader.Routines;
global using ElvaRo.WinForms.Trader.DataProviders;
// The texts that 021's files name as Strings.X are 014's Localization/Strings.cs (the chart's internal
// Strings would otherwise shadow it).
global using Strings = ElvaRo.WinForms.Trader.Localization.Strings;
// 014's TechnicalAnalysisRoutines (linked in) imports the WinForms chart's namespace for MathRoutines;
// in this assembly it is the WPF chart's MathRoutines, and the namespace stays empty.
global using MathRoutines = ElvaRo.WPF.Charting.MathRoutines;
// Likewise 014's Routines/OhlcDataRoutines.Chart.cs names the WinForms chart's AxisX and StockSeriesData.
global using AxisX = ElvaRo.WPF.Charting.Axes.AxisX;
global using StockSeriesData = ElvaRo.WPF.Charting.StockSeriesData;
namespace ElvaRo.WinForms.Charting { }
namespace ElvaRo.WinForms.Charting.Axes { }
