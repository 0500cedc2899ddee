using System.Linq;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// 3D Y axis.
	/// </summary>
	[Serializable]
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[System.ComponentModel.Description("3D Y axis.")]
	public class AxisY3D : Axis3DBase
	{
		/// <summary>
		/// Location
		/// </summary>
		internal AxisYLocation3D m_location;

		/// <summary>
		/// Orientation plane
		/// </summary>
		internal PlaneYAxis3D m_orientationPlane;

		#region Constructors

		/// <summary>
		/// Empty constructor of AxisY3D class.
		/// </summary>
		public AxisY3D()
			: base(null, true, AxisDimension3D.Y)
		{
		}

		/// <summary>
		/// Base constructor.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="isPrimary"></param>
		public AxisY3D(ElvaRo.WinForms.Charting.Views.View3D.View3DBase owner, bool isPrimary)
			: base(owner, isPrimary, AxisDimension3D.Y)
		{
		}

		#endregion

		/// <summary>
		/// Dispose object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Dependency properties

		/// <summary>
		/// Identifies the <see cref="Location"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
			"Location", typeof(AxisYLocation3D), typeof(AxisY3D), new PropertyMetadata(AxisYLocation3D.FrontLeft, OnLocationChanged));
		/// <summary>
		/// Location is the public value; m_location mirrors it for drawing. The early return skips
		/// discarding draw data when the mirror already holds the new value.
		/// </summary>
		internal static void OnLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisY3D axis = (AxisY3D)d;
			var axisYLocation = (AxisYLocation3D)e.NewValue;
			if (axis.m_location == axisYLocation)
			{
				return;
			}
			// The mirror is stored before draw data is freed and the change is raised, so anything
			// rebuilt from the notification reads the new location.
			axis.m_location = axisYLocation;
			axis.FreeDrawData();
			axis.ExecPropertyChanged(axis, axis, 0, null);
		}

		[System.ComponentModel.Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(AxisYLocation3D.FrontLeft)]
		public AxisYLocation3D Location
		{
			get
			{
				return (AxisYLocation3D)GetValue(LocationProperty);
			}
			set
			{
				SetValue(LocationProperty, value);
			}
		}

		/// <summary>
		/// OrientationPlane: This is a DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
			"Orientation", typeof(PlaneYAxis3D), typeof(AxisY3D), new PropertyMetadata(PlaneYAxis3D.XY, OnOrientationChanged));

		/// <summary>
		/// Same pattern as Location: m_orientationPlane mirrors the property, and draw data is
		/// freed only when the plane actually changes.
		/// </summary>
		internal static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisY3D axis = (AxisY3D)d;
			var orientation = (PlaneYAxis3D)e.NewValue;
			if (axis.m_orientationPlane == orientation)
			{
				return;
			}
			axis.m_orientationPlane = orientation;
			axis.FreeDrawData();
			axis.ExecPropertyChanged(axis, axis, 0, null);
		}

		[System.ComponentModel.Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(PlaneYAxis3D.XY)]
		public PlaneYAxis3D Orientation
		{
			get
			{
				return (PlaneYAxis3D)GetValue(OrientationProperty);
			}
			set
			{
				SetValue(OrientationProperty, value);
			}
		}

		#endregion

		#region Freezable
		#endregion

	}
}
