/*
 * Represents the Z axis of a 3D view by passing AxisDimension3D.Z to Axis3DBase, with a manual
 * location and an orientation plane that start at BottomRight and YZ. Setting either one stores
 * the value, calls FreeDrawData and then raises OnPropertyChanged with flag 0u. Neither setter
 * checks the old value, so any assignment triggers both calls.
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
    /// 3D Z axis.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("3D Z axis.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class AxisZ3D : Axis3DBase
    {
        #region fields
        /// <summary>
        /// Field initializers run before the base constructor, so these defaults are in place
        /// whichever constructor is used.
        /// </summary>
        internal AxisZLocation3D m_location = AxisZLocation3D.BottomRight;
        internal PlaneZAxis3D m_orientationPlane = PlaneZAxis3D.YZ;
        #endregion
        #region Constructors

        /// <summary>
        /// With no owner given, the axis is created with a null owner and marked as primary.
        /// </summary>
        public AxisZ3D()
            : base(null, true, AxisDimension3D.Z)
        {

        }
        public AxisZ3D(View3DBase owner, bool isPrimary)
            : base(owner, isPrimary, AxisDimension3D.Z)
        {
        }
        #endregion

        /// <summary>
        /// Nothing of its own to release; disposal goes straight to Axis3DBase.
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
        public AxisZLocation3D Location
        {
            get
            {
                return this.m_location;
            }
            set
            {
                this.m_location = value;

                // Draw data is freed before listeners are notified, the same order the Orientation
                // setter uses.
                this.FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Orientation plane of the axis bar and ticks.
        /// </summary>
        [DescriptionAttribute("Orientation plane of the axis bar and ticks.")]
        public PlaneZAxis3D Orientation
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
