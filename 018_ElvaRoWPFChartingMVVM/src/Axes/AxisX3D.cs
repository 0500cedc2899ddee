/*
 * Implements the 3D X-axis, adding a Location and an Orientation dependency property on top of the
 * shared 3D axis base. Each property setter goes through a change callback that copies the new
 * value into an internal field. If the value differs from the field, the callback frees the axis's
 * draw data and invalidates the chart. Freezable cloning creates new copies through the
 * parameterless constructor, which passes no owning view to the base.
 */
using System;
using System.Windows;

using System.Diagnostics.CodeAnalysis;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.ComponentModel;


using System.Windows.Media.Animation;


using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    /// <summary>
    /// Defines 3D X-axis.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D X-axis.")]
    public class AxisX3D : Axis3DBase
    {

        /// <summary>
        /// The default is BottomFront, and OnLocationChanged keeps m_location in step with the
        /// property value.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(AxisXLocation3D), typeof(AxisX3D),
            new PropertyMetadata(AxisXLocation3D.BottomFront, new PropertyChangedCallback(OnLocationChanged)));

        /// <summary>
        /// The default is the XY plane, and OnOrientationChanged keeps m_orientationPlane in step
        /// with the property value.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PlaneXAxis3D), typeof(AxisX3D),
            new PropertyMetadata(PlaneXAxis3D.XY, new PropertyChangedCallback(OnOrientationChanged)));

        /// <summary>
        /// Creates a new instance of <see cref="AxisX3D"/>.
        /// </summary>
        public AxisX3D()
            : base(null, true, AxisDimension3D.X)
        {

        }

        /// <summary>
        /// <para>=VB=_Hidden</para>
        /// <para>
        /// Creates a new instance of <see cref="AxisX3D"/>.
        /// </para>
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="isPrimary"></param>
        public AxisX3D(View3DBase owner, bool isPrimary)
           : base(owner, isPrimary, AxisDimension3D.X)
        {
        }

        [Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
        [DefaultValue(AxisXLocation3D.BottomFront)]
        public AxisXLocation3D Location
        {
            get { return (AxisXLocation3D)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        /// <summary>
        /// <para>Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.</para>
        /// </summary>
        [Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
        [DefaultValue(PlaneXAxis3D.XY)]
        public PlaneXAxis3D Orientation
        {
            get { return (PlaneXAxis3D)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        internal static void OnLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            AxisX3D axis = (AxisX3D)d;
            AxisXLocation3D location = (AxisXLocation3D)e.NewValue;
            // The check is against the mirrored field, so setting the same value the field already
            // holds returns early and skips freeing draw data and invalidating the chart.
            if (axis.m_location == location)
            {
                return;
            }
            axis.m_location = location;
            // The draw data is freed before InvalidateChart is called, so the chart is not asked
            // to redraw while the old data is still in place.
            axis.FreeDrawData();
            axis.InvalidateChart(0, null);
        }

        internal static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            AxisX3D axis = (AxisX3D)d;
            PlaneXAxis3D orientation = (PlaneXAxis3D)e.NewValue;
            if (axis.m_orientationPlane == orientation)
            {
                return;
            }
            axis.m_orientationPlane = orientation;
            axis.FreeDrawData();
            axis.InvalidateChart(0, null);
        }
      

        /// <summary>
        /// In the shown code, this field is written only by OnLocationChanged.
        /// </summary>
        internal AxisXLocation3D m_location;

        internal PlaneXAxis3D m_orientationPlane;


        /// <summary>
        /// Freezable requires this override so Clone can create an instance of the derived type;
        /// the copy starts without an owner view.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisX3D();
        }
    }
}
