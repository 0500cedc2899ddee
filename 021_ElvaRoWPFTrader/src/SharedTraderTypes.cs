// The WPF trader takes its chart-free types (OhlcData, SecurityInfo, IntradayInfo, the enums of
// Trader.cs, Definitions, AppearanceSettings, the routines and the data providers) from the WinForms
// trader's sources, which the project links in under their namespaces.
global using ElvaRo.WinForms.Trader;
global using ElvaRo.WinForms.Trader.Routines;
global using ElvaRo.WinForms.Trader.DataProviders;
// The texts that the files name as Strings.X are the WinForms trader's Localization/Strings.cs (the chart's
// internal Strings would otherwise shadow it).
global using Strings = ElvaRo.WinForms.Trader.Localization.Strings;
// The linked TechnicalAnalysisRoutines imports the WinForms chart's namespace for MathRoutines;
// in this assembly it is the WPF chart's MathRoutines, and the namespace stays empty.
global using MathRoutines = ElvaRo.WPF.Charting.MathRoutines;
// Likewise the linked Routines/OhlcDataRoutines.Chart.cs names the WinForms chart's AxisX and StockSeriesData.
global using AxisX = ElvaRo.WPF.Charting.Axes.AxisX;
global using StockSeriesData = ElvaRo.WPF.Charting.StockSeriesData;
namespace ElvaRo.WinForms.Charting { }
namespace ElvaRo.WinForms.Charting.Axes { }
