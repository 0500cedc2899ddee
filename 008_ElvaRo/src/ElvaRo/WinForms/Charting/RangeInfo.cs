// RangeInfo: joined from 018_ElvaRoWPFChartingMVVM/src/Structs.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using ElvaRo.WinForms.Charting.Axes;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Range info.
	/// </summary>
	public struct RangeInfo
	{
		/// <summary>
		/// Axis.
		/// </summary>
		public AxisBase Axis;

		/// <summary>
		/// Current minimum value.
		/// </summary>
		public double CurrentMin;

		/// <summary>
		/// Current maximum value.
		/// </summary>
		public double CurrentMax;
	}
}
