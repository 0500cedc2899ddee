using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views.View3D;


namespace ElvaRo.WPF.BindableCharting.Axes
{
    /// <summary>
    /// Class for 3D X-axis.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D X-axis.")]
    public class AxisX3D : Axis3DBase
    {
        #region Dependency Properties

        /// <summary>
        /// Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.
        /// </summary>
        [Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
        public AxisXLocation3D Location
        {
            get
            {
                return (AxisXLocation3D)this.GetValue(LocationProperty);
            }
            set
            {
                this.SetValue(LocationProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="AxisX3D.Location"/> dependency property.        
        /// </summary>
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register("Location", typeof(AxisXLocation3D), typeof(AxisX3D),
            new PropertyMetadata(AxisXLocation3D.BottomFront,
                new PropertyChangedCallback(LocationChanged)));

        /// <summary>
        /// Mirrors LocationProperty as a field. It starts at the enum's default, so the first
        /// change to a value equal to that default is skipped.
        /// </summary>
        internal AxisXLocation3D m_location;
        /// <summary>
        /// Runs whenever Location is set to a different value. The cached m_location lets a
        /// repeated value return early, so it does not clear drawing data or redraw.
        /// </summary>
        internal static void LocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisX3D axis = (AxisX3D)d;
            AxisXLocation3D newValue = (AxisXLocation3D)e.NewValue;
            if (axis.m_location == newValue)
            {
                return;
            }
            axis.m_location = newValue;

            // Drawing data cached for the old placement is no longer valid, so it is freed before
            // the chart is invalidated. The redraw then rebuilds it for the new location.
            axis.FreeDrawData();

            axis.InvalidateChart(0, null);
        }


        /// <summary>
        /// Gets or sets orientation plane of the axis bar and ticks.  This is a dependency property.
        /// </summary>
        [Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
        public PlaneXAxis3D Orientation
        {
            get
            {
                return (PlaneXAxis3D)this.GetValue(OrientationProperty);
            }
            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="AxisX3D.Orientation"/> dependency property.        
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(PlaneXAxis3D), typeof(AxisX3D),
            new PropertyMetadata(PlaneXAxis3D.XY,
                new PropertyChangedCallback(OrientationChanged)));

        /// <summary>
        /// Mirrors OrientationProperty so that setting the same value again does no work.
        /// </summary>
        internal PlaneXAxis3D m_orientationPlane;
        /// <summary>
        /// Same pattern as LocationChanged. A real change of plane discards the cached drawing data
        /// and then redraws the chart.
        /// </summary>
        internal static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisX3D axis = (AxisX3D)d;
            PlaneXAxis3D newValue = (PlaneXAxis3D)e.NewValue;
            if (axis.m_orientationPlane == newValue)
            {
                return;
            }
            axis.m_orientationPlane = newValue;

            axis.FreeDrawData();

            axis.InvalidateChart(0, null);
        }
        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="AxisX3D"/> class.
        /// </summary>
        public AxisX3D() : base(null, true, AxisDimension3D.X)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="AxisX3D"/> class.
        /// </summary>
        /// <param name="owner">Owner View3D.</param>
        /// <param name="isPrimary">Is axis primary.</param>
        public AxisX3D(View3DBase owner, bool isPrimary)
            : base(owner, isPrimary, AxisDimension3D.X)
        {
        }

        /// <summary>
        /// Freezable cloning goes through this method, so it must return an AxisX3D for copies to
        /// keep their type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisX3D();
        }
    }

    /// <summary>
    /// Collection for <see cref="AxisX"/> objects.
    /// </summary>
    public class AxisXCollection : ChildObjectCollection<AxisX>
    {
        public AxisXCollection()
            : base()
        {
            // Sets the flags used when this collection changes. The value is kept as given,
            // because its meaning is defined by the base collection.
            this.m_uiFlagsForCollectionChange = 1024u;
        }

        /// <summary>
        /// Captures the owning view before the base handler runs and refreshes series-to-axis links
        /// after it, so the series are re-linked only once the collection has finished its own
        /// change handling.
        /// </summary>
        internal override void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY viewXY = this.m_ownerWeakReference.Target as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;

            base.Collection_CollectionChanged(sender, e);

            viewXY.CheckAndUpdateSeriesXAxis();
        }
    }
}
