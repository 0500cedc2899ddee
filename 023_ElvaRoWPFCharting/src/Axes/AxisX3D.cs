/**
BEGINS: AxisX3D.cs
*/

using System;
using System.ComponentModel;

using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views.View3D;

namespace ElvaRo.WPF.Charting.Axes
{
	/// <summary>
	///   3D x-axis
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D X-axis.")]
	[Serializable]
	public class AxisX3D : Axis3DBase
	{
		internal AxisXLocation3D m_location;

		internal PlaneXAxis3D m_orientationPlane;

		/// <summary>
		/// Parameterless form has no owner view and is created as the primary axis.
		/// </summary>
		public AxisX3D() : base(null, true, AxisDimension3D.X)
		{
		}

		public AxisX3D(View3DBase owner, bool isPrimary) : base(owner, isPrimary, AxisDimension3D.X) { }

		/// <summary>
		///   Manually set location.
		///   This selection is ignored when AutoLocation is used.
		/// </summary>
		[Description("Manually set location. This selection is ignored when AutoLocation is used.")]
		public AxisXLocation3D Location
		{
			get { return m_location; }
			set
			{
				// Always clears cached drawing data and notifies listeners, even when the value is
				// unchanged, so every assignment forces a redraw.
				m_location = value;
				// Cached draw data was built for the old location, so it is discarded before
				// listeners are notified and redraw.
				FreeDrawData();
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		///   Orientation plane of the axis bar and ticks.
		/// </summary>
		[Description("Orientation plane of the axis bar and ticks.")]
		public PlaneXAxis3D Orientation
		{
			get { return m_orientationPlane; }
			set
			{
				m_orientationPlane = value;
				// Bar and tick geometry depends on this plane, so cached draw data is rebuilt on
				// the next draw.
				FreeDrawData();
				OnPropertyChanged(this, this, 0u, "");
			}
		}
	}
}
/**
ENDS: AxisX3D.cs
*/
