/*
 * Describes an X axis for a 3D view that holds a manual location and an orientation plane. Setting
 * either property stores the value, calls FreeDrawData and then calls ysris with this object as
 * both first arguments.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// X Axis 3D.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D X-axis.")]
	public class AxisX3D : Axis3DBase
	{
		internal AxisXLocation3D m_location;
		internal PlaneXAxis3D m_orientationPlane;

		/// <summary>
		/// Parameterless form passes a null owner and marks the axis as primary.
		/// </summary>
		public AxisX3D() : base(null, true, AxisDimension3D.X)
		{
		}
		
		public AxisX3D(View3DBase owner, bool isPrimary) : base(owner, isPrimary, AxisDimension3D.X)
		{
		}
		
		[Description("Manually set location. This selection is ignored when AutoLocation is used.")]
		[DefaultValue(AxisXLocation3D.BottomFront)]
		public AxisXLocation3D Location
		{
			get
			{
				return m_location;
			}
			set
			{
				m_location = value;
				// Runs before ysris, so draw data from the previous location is released first.
				FreeDrawData();
				ysris(this, this, 0u, "");
			}
		}
		
		[Description("Orientation plane of the axis bar and ticks.")]
		[DefaultValue(PlaneXAxis3D.XY)]
		public PlaneXAxis3D Orientation
		{
			get
			{
				return m_orientationPlane;
			}
			set
			{
				m_orientationPlane = value;
				FreeDrawData();
				ysris(this, this, 0u, "");
			}
		}
	}
}
