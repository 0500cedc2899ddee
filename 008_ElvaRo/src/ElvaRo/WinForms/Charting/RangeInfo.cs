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
