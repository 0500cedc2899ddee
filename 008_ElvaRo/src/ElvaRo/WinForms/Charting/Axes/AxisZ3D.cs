using System.Linq;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// 3D Z axis.
	/// </summary>
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[System.ComponentModel.Description("3D Z axis.")]
	public class AxisZ3D : Axis3DBase
	{
		/// <summary>
		/// Location
		/// </summary>
		internal AxisZLocation3D m_location = AxisZLocation3D.BottomRight;

		/// <summary>
		/// Orientation plane
		/// </summary>
		internal PlaneZAxis3D m_orientationPlane = PlaneZAxis3D.YZ;

		#region Constructors

        /// <summary>
		/// Empty constructor of AxisZ3D class.
		/// </summary>
		public AxisZ3D()
			: base(null, true, AxisDimension3D.Z)
		{
		}

		/// <summary>
		/// Base constructor.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="isPrimary"></param>
		public AxisZ3D(ElvaRo.WinForms.Charting.Views.View3D.View3DBase owner, bool isPrimary)
			: base(owner, isPrimary, AxisDimension3D.Z)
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
			"Location", typeof(AxisZLocation3D), typeof(AxisZ3D), new PropertyMetadata(AxisZLocation3D.BottomRight, OnLocationChanged));
		/// <summary>
		/// The field starts at BottomRight, the same as the property default, so the mirror matches
		/// before any value is set. Draw data is freed only on a real change.
		/// </summary>
		internal static void OnLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisZ3D axis = (AxisZ3D)d;
			var axisZLocation = (AxisZLocation3D)e.NewValue;
			if (axis.m_location == axisZLocation)
			{
				return;
			}
			// The mirror is stored before draw data is freed and the change is raised, so anything
			// rebuilt from the notification reads the new location.
			axis.m_location = axisZLocation;
			axis.FreeDrawData();
			axis.ExecPropertyChanged(axis, axis, 0, null);
		}

		[System.ComponentModel.Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(AxisZLocation3D.BottomRight)]
		public AxisZLocation3D Location
		{
			get
			{
				return (AxisZLocation3D)GetValue(LocationProperty);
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
 			"Orientation", typeof(PlaneZAxis3D), typeof(AxisZ3D), new PropertyMetadata(PlaneZAxis3D.YZ, OnOrientationChanged));

		/// <summary>
		/// m_orientationPlane starts at YZ, matching the property default. Setting the same plane
		/// again returns without freeing draw data or raising a change.
		/// </summary>
		internal static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisZ3D axis = (AxisZ3D)d;
            var orientation = (PlaneZAxis3D)e.NewValue;
            if (axis.m_orientationPlane == orientation)
			{
				return;
			}
            axis.m_orientationPlane = orientation;
            axis.FreeDrawData();
            axis.ExecPropertyChanged(axis, axis, 0, null);
		}

        [System.ComponentModel.Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(PlaneZAxis3D.YZ)]
        public PlaneZAxis3D Orientation
        {
            get
            {
                return (PlaneZAxis3D)GetValue(OrientationProperty);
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
