/*
 * The Z axis of a 3D view keeps its Location and Orientation dependency properties mirrored in
 * internal fields. When either changes, the callback stores the value, frees cached draw data and
 * invalidates the chart, so the axis geometry is rebuilt on the next render. The parameterless
 * constructor creates an unowned primary axis. CreateInstanceCore uses that constructor when WPF
 * clones this Freezable.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.BindableCharting.Views.View3D;

namespace ElvaRo.WPF.BindableCharting.Axes
{
	[Description("3D Z axis.")]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Serializable]
	public class AxisZ3D : Axis3DBase
	{
		#region --- Private fields ---
		/// <summary>
		/// Starts at the same value as the Location default (BottomRight), so the field and the
		/// property agree before any callback runs.
		/// </summary>
		internal AxisZLocation3D m_location = AxisZLocation3D.BottomRight;
		/// <summary>
		/// Starts at the Orientation default, YZ, for the same reason.
		/// </summary>
		internal PlaneZAxis3D m_orientationPlane = PlaneZAxis3D.YZ;
		#endregion

		#region --- Constructor ---
		public AxisZ3D()
			: base(null, true, AxisDimension3D.Z)
		{
		}

		public AxisZ3D(View3DBase owner, bool isPrimary)
			: base(owner, isPrimary, AxisDimension3D.Z)
		{
		}
		#endregion

		#region --- Functions ---
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region --- Event Handling ---
		internal static void LocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var axis = (AxisZ3D)d;
			var newvalue = (AxisZLocation3D)e.NewValue;
			// Setting the current value again returns here without freeing draw data or redrawing.
			if (axis.m_location == newvalue)
				return;

			axis.m_location = newvalue;
			// The cached geometry depends on location, so it is freed before the chart is
			// invalidated.
			axis.FreeDrawData();
			axis.InvalidateChart();
		}

		internal static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var axis = (AxisZ3D)d;
			var newvalue = (PlaneZAxis3D)e.NewValue;
			if (axis.m_orientationPlane == newvalue)
				return;

			axis.m_orientationPlane = newvalue;
			// Orientation changes the plane of the bar and ticks, so the cached geometry is freed
			// the same way.
			axis.FreeDrawData();
			axis.InvalidateChart();
		}
		#endregion

		#region --- Dependency properties ---
		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.Register("Location", typeof(AxisZLocation3D), typeof(AxisZ3D), new PropertyMetadata(AxisZLocation3D.BottomRight, LocationChanged));
		[Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
		public AxisZLocation3D Location
		{
			get { return (AxisZLocation3D)GetValue(LocationProperty); }
			set { SetValue(LocationProperty, value); }
		}

		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register("Orientation", typeof(PlaneZAxis3D), typeof(AxisZ3D), new PropertyMetadata(PlaneZAxis3D.YZ, OrientationChanged));
		[Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
		public PlaneZAxis3D Orientation
		{
			get { return (PlaneZAxis3D)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		#endregion

		/// <summary>
		/// Freezable calls this to make clones, which start unowned.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisZ3D();
		}
	}
}
