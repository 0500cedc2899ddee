// Out of the build: first-commit members of LegendBoxLayoutUtils.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
	internal static partial class LegendBoxLayoutUtils
	{
	}
}
