// Out of the build: first-commit members of SeriesBaseXY.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public abstract partial class SeriesBaseXY
	{
	}
}
