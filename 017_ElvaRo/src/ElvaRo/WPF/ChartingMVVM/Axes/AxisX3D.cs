namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using ElvaRo.WPF.ChartingMVVM.Views.View3D;

    /// <summary>
    /// A class that exposes X axis bar and ticks as well as axis lable.
    /// </summary>
    [Serializable]
    [Description("3D X-axis.")]
    public class AxisX3D: Axis3DBase
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for Location property. Identifies axis Location dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register(
                "Location",
                typeof(AxisXLocation3D),
                typeof(AxisX3D),
                new PropertyMetadata(AxisXLocation3D.BottomFront, (s, e) =>
                {
                    AxisX3D owner = (AxisX3D) s;
                    AxisXLocation3D val = (AxisXLocation3D) e.NewValue;
                    // The cached field is compared rather than OldValue, so a value that is
                    // already in effect skips freeing draw data and the redraw.
                    if (owner.m_location == val)
                    {
                        return;
                    }
                    // The field must be updated before FreeDrawData so that any later rebuild
                    // reads the new location.
                    owner.m_location = val;
                    // Cached geometry depends on the location, so it is discarded before the
                    // redraw is requested.
                    owner.FreeDrawData();
                    owner.ySetModifiedFlag(0u, null);
                }));

        /// <summary>
        /// Dependency property for Orientation property. Identifies axis Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation",
                typeof(PlaneXAxis3D),
                typeof(AxisX3D),
                new PropertyMetadata(PlaneXAxis3D.XY, (s, e) =>
                {
                    AxisX3D owner = (AxisX3D) s;
                    PlaneXAxis3D val = (PlaneXAxis3D)e.NewValue;
                    // A value equal to the cached plane returns early, which avoids rebuilding
                    // draw data with no change.
                    if (owner.m_orientationPlane == val)
                    {
                        return;
                    }
                    // The plane is stored first, so that geometry rebuilt after FreeDrawData uses
                    // the new orientation.
                    owner.m_orientationPlane = val;
                    owner.FreeDrawData();
                    owner.ySetModifiedFlag(0u, null);
                }));

        #endregion

        #region Internal fields

        /// <summary>
        /// These fields mirror the dependency property values and are written only by the
        /// property-changed callbacks.
        /// </summary>
        internal AxisXLocation3D m_location;
        internal PlaneXAxis3D m_orientationPlane;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new axis instance.
        /// </summary>
        public AxisX3D() :
            base(null, true, AxisDimension3D.X)
        {
        }

        /// <summary>
        /// Initializes a new axis instance.
        /// </summary>
        /// <param name="owner">View that handles this axis.</param>
        /// <param name="isPrimary">Primary or secondary axis.</param>
        public AxisX3D(View3DBase owner, bool isPrimary) :
            base(owner, isPrimary, AxisDimension3D.X)
        {
        }


        /// <summary>
        /// WPF calls this when cloning a Freezable, so the copy stays an AxisX3D and not the base
        /// type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisX3D();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets set location manually. This selection is ignored when AutoLocation is used.
        /// This is a dependency property.
        /// </summary>
        [Description(
            "Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
        public AxisXLocation3D Location
        {
            get
            {
                return (AxisXLocation3D)GetValue(LocationProperty);
            }
            set
            {
                SetValue(LocationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets orientation plane of the axis bar and ticks.
        /// This is a dependency property.
        /// </summary>
        [Description(
            "Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
        public PlaneXAxis3D Orientation
        {
            get
            {
                return (PlaneXAxis3D)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        #endregion
    }
}
