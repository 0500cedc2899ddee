/*
 * The Y axis of a 3D view keeps its Location and Orientation dependency properties mirrored in
 * internal fields. When either property changes, its callback stores the new value, frees cached
 * draw data and invalidates the chart, so the next render rebuilds the axis for the new placement.
 * The parameterless constructor makes an unowned primary axis. CreateInstanceCore uses that same
 * constructor when WPF clones this Freezable.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.BindableCharting.Views.View3D;

namespace ElvaRo.WPF.BindableCharting.Axes
{
	[Description("3D Y axis.")]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Serializable]
	public class AxisY3D : Axis3DBase
	{
		#region --- Private fields ---
		/// <summary>
		/// Copy of Location; only LocationChanged writes it.
		/// </summary>
		internal AxisYLocation3D m_location;
		/// <summary>
		/// Copy of Orientation; only OrientationChanged writes it.
		/// </summary>
		internal PlaneYAxis3D m_orientationPlane;
		#endregion

		#region --- Constructor ---
		public AxisY3D()
			: base(null, true, AxisDimension3D.Y)
		{
		}

		public AxisY3D(View3DBase owner, bool isPrimary)
			: base(owner, isPrimary, AxisDimension3D.Y)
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
			var axis = (AxisY3D)d;
			var newvalue = (AxisYLocation3D)e.NewValue;
			// An unchanged value returns early, so no draw data is freed and no redraw is
			// requested.
			if (axis.m_location == newvalue)
				return;

			axis.m_location = newvalue;
			// Cached draw data depends on the location, so it is dropped before invalidation and
			// the redraw rebuilds it.
			axis.FreeDrawData();
			axis.InvalidateChart();
		}

		internal static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var axis = (AxisY3D)d;
			var newvalue = (PlaneYAxis3D)e.NewValue;
			if (axis.m_orientationPlane == newvalue)
				return;

			axis.m_orientationPlane = newvalue;
			// Orientation also shapes the cached geometry of the bar and ticks, so it is freed in
			// the same order as for Location.
			axis.FreeDrawData();
			axis.InvalidateChart();
		}
		#endregion

		#region --- Dependency properties ---
		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.Register("Location", typeof(AxisYLocation3D), typeof(AxisY3D), new PropertyMetadata(AxisYLocation3D.FrontLeft, LocationChanged));
		[Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
		public AxisYLocation3D Location
		{
			get { return (AxisYLocation3D)GetValue(LocationProperty); }
			set { SetValue(LocationProperty, value); }
		}

		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register("Orientation", typeof(PlaneYAxis3D), typeof(AxisY3D), new PropertyMetadata(PlaneYAxis3D.XY, OrientationChanged));
		[Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
		public PlaneYAxis3D Orientation
		{
			get { return (PlaneYAxis3D)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		#endregion

		/// <summary>
		/// Freezable needs this override to clone. The new instance starts unowned, through the
		/// parameterless constructor.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisY3D();
		}
	}
}
