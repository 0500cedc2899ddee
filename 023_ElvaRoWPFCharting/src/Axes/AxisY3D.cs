/*
 * Represents the Y axis of a 3D view by passing AxisDimension3D.Y to Axis3DBase and adding a
 * manual location and an orientation plane. Each of the two setters stores the new value, calls
 * FreeDrawData and then raises OnPropertyChanged with flag 0u, in that order. The setters do not
 * compare against the old value, so assigning the current value still runs both calls.
 */
namespace ElvaRo.WPF.Charting.Axes
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using ElvaRo.WPF.Charting.Views;
    using ElvaRo.WPF.Charting.Views.View3D;
    using ElvaRo.WPF.Charting.TypeConverters;
    /// <summary>
    /// 3D Y axis.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("3D Y axis.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class AxisY3D : Axis3DBase
    {
        #region fields
        /// <summary>
        /// Neither field has an initializer, so both start at their enum's zero value until a
        /// setter runs.
        /// </summary>
        internal AxisYLocation3D m_location;
        internal PlaneYAxis3D m_orientationPlane;
        #endregion
        #region Constructors

        /// <summary>
        /// With no owner given, the axis is created with a null owner and marked as primary.
        /// </summary>
        public AxisY3D()
            : base(null, true, AxisDimension3D.Y)
        {

        }
        public AxisY3D(View3DBase owner, bool isPrimary)
            : base(owner, isPrimary, AxisDimension3D.Y)
        {
        }
        #endregion

        /// <summary>
        /// Adds nothing of its own to disposal and passes straight to Axis3DBase.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);
        }

        #region properties
        /// <summary>
        /// Manually set location. This selection is ignored when AutoLocation is used.
        /// </summary>
        [DescriptionAttribute("Manually set location. This selection is ignored when AutoLocation is used.")]
        public AxisYLocation3D Location
        {
            get
            {
                return this.m_location;
            }
            set
            {
                this.m_location = value;

                // FreeDrawData runs before the notification, so listeners that react to the change
                // run after the draw data has been freed.
                this.FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Orientation plane of the axis bar and ticks.
        /// </summary>
        [DescriptionAttribute("Orientation plane of the axis bar and ticks.")]
        public PlaneYAxis3D Orientation
        {
            get
            {
                return this.m_orientationPlane;
            }
            set
            {
                this.m_orientationPlane = value;
                this.FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        #endregion
    }

}
