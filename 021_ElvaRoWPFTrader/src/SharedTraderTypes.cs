// The WPF trader takes its chart-free types (OhlcData, SecurityInfo, IntradayInfo, the enums of
// Trader.cs, Definitions, AppearanceSettings, the routines and the data providers) from the one
// copy in 014_ElvaRoWinFormsTrader, which the project links in under that part's namespaces.
global using ElvaRo.WinForms.Trader;
global using ElvaRo.WinForms.Trader.Routines;
global using ElvaRo.WinForms.Trader.DataProviders;
