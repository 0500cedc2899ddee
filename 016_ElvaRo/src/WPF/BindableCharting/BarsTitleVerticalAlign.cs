using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Bar labels vertical alignment.
	/// </summary>
	[DescriptionAttribute("Bar labels vertical alignment.")]
	public enum BarsTitleVerticalAlign
	{
		/// <summary>
		/// Align to bar top.
		/// </summary>
		[DescriptionAttribute("Align to bar top.")]
		BarTop = 0,
		/// <summary>
		/// Align to bar center.
		/// </summary>
		[DescriptionAttribute("Align to bar center.")]
		BarCenter = 1,
		/// <summary>
		/// Align to bottom of the bar.
		/// </summary>
		[DescriptionAttribute("Align to bottom of the bar.")]
		BarBottom = 2,
		/// <summary>
		/// Align to stack segment top (if multiple Y-axis segments are used, or graph top if not).
		/// </summary>
		[DescriptionAttribute("Align to stack segment top (if multiple Y-axis segments are used, or graph top if not).")]
		StackSegmentTop = 3,
		/// <summary>
		/// Align to stack segment bottom (if multiple Y-axis segments are used, or graph bottom if not).
		/// </summary>
		[DescriptionAttribute("Align to stack segment bottom (if multiple Y-axis segments are used, or graph bottom if not).")]
		StackSegmentBottom = 4,
		/// <summary> Names the chart's bar label code tests for the bar-top alignment: each of its chains (LightningChart.BarSeriesVertical/BarSeriesHorizontal/BarSeriesHorizontalGdi) lists
		/// the other four members and this one; LightningChart.BarSeriesVerticalGdi tests BarTop at the statements LightningChart.BarSeriesVertical tests BarAuto. </summary>
		[System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		BarAuto = BarTop,
		[System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		Legacy = BarTop,
		[System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		AboveBar = BarTop
	}
}
