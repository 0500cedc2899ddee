namespace ElvaRo.WPF.Charting
{
	using ElvaRo.WPF.Charting.Axes;

	using System;
	using System.Windows;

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
