// In this assembly Color is the WPF colour. The shared files linked from the WinForms trader
// (Definitions, AppearanceSettings, ColorRoutines, Trader.cs) name Color under `using System.Drawing;`;
// an alias takes precedence over that import, so their colours are WPF colours here, as the
// callers use them, while ElvaRo.WinForms.Trader builds the same files with System.Drawing.Color.
global using Color = System.Windows.Media.Color;
