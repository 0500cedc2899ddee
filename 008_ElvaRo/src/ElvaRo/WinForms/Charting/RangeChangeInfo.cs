using ElvaRo.WinForms.Charting.Axes;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Parameters for RangeChanged event.
	/// </summary>
	public struct RangeChangeInfo
	{
		/// <summary>
		/// Axis whose range changed. It is a reference field, so it is null in
		/// default(RangeChangeInfo).
		/// </summary>
		public AxisBase Axis;

		/// <summary>
		/// Minimum before the change. It is 0 in a default-constructed struct.
		/// </summary>
		public double OldMin;

		/// <summary>
		/// Maximum before the change.
		/// </summary>
		public double OldMax;

		/// <summary>
		/// Minimum after the change.
		/// </summary>
		public double NewMin;

		/// <summary>
		/// Maximum after the change.
		/// </summary>
		public double NewMax;
	};
}
