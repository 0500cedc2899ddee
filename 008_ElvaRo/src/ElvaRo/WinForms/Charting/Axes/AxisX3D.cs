using System;
using System.ComponentModel;
using System.Drawing.Design;

using ElvaRo.WinForms.Charting.Views.View3D;

namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// 3D X-axis.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter)),
	Description("3D X-axis."),
	Serializable]
	public class AxisX3D : Axis3DBase
	{
		#region Constructors
		/// <summary>
		/// Creates an axis with no owning view, marked as primary.
		/// </summary>
		public AxisX3D()
			: base(null, true, AxisDimension3D.X)
		{
		}
		public AxisX3D(View3DBase owner, bool isPrimary)
			: base(owner, isPrimary, AxisDimension3D.X)
		{
		}
		#endregion

		#region Properties
		internal AxisXLocation3D m_location;
		internal PlaneXAxis3D m_orientationPlane;

		/// <summary>
		/// Manually set location. This selection is ignored when AutoLocation is used.
		/// </summary>
		[Description("Manually set location. This selection is ignored when AutoLocation is used.")]
		public AxisXLocation3D Location
		{
			get
			{
				return m_location;
			}
			set
			{
				m_location = value;
				// Cached drawing data depends on the location, so it is freed before the redraw
				// request; otherwise the next paint could reuse geometry built for the old
				// location.
				FreeDrawData();
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Orientation plane of the axis bar and ticks.
		/// </summary>
		[Description("Orientation plane of the axis bar and ticks.")]
		public PlaneXAxis3D Orientation
		{
			get
			{
				return m_orientationPlane;
			}
			set
			{
				// The setter does not compare with the current plane, so assigning the same value
				// still discards drawing data and triggers a redraw.
				m_orientationPlane = value;
				FreeDrawData();
				ExecPropertyChanged(this, this, 0u, "");
			}
		}
		#endregion
	}
}
