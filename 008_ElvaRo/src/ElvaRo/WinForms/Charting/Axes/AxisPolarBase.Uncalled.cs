// AxisPolarBase: members that nothing in any part calls, on names declared nowhere, moved verbatim from AxisPolarBase.cs
// (nothing in any part calls them by these names or by a scrambled name in their declaration-order slot; they read names declared nowhere). Kept out of the build; the README lists this file.
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using RectangleF = ElvaRo.RenderingDefinitions.RectangleRD;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using System;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WinForms.Charting.Axes
{
public partial class AxisPolarBase : AxisRoundBase
{
		private void UpdatePrecalculatedPointsVariable()
		{
			if (m_View == null)
			{
				return;
			}
			foreach (RoundItemBase item in m_View.GetSeriesOfAxis(this as AxisPolar))
			{
				SeriesBasePolar seriesBase = (SeriesBasePolar) item;
			}
		}
// --- moved members end ---
}
}
