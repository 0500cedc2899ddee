namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    using global::ElvaRo.WPF.ChartingMVVM.Views.View3D;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Windows;
    
    /// <summary>
    /// 3D Pie3D zoom, pan and rotation options.
    /// </summary>
    [SerializableAttribute]
    [Description("Zoom, pan and rotation options for View3D")]
    public class ZoomPanOptionsPie3D : ZoomPanOptions3DBase
    {
        /// <summary>
        /// These mirrors start at the same values as the property defaults below (Rotate, Pan,
        /// Pan). A changed callback never runs for a default value, so if one side's default
        /// changed alone, the field and the property would disagree until the first set.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3DPie.Rotate;
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3DPie.Pan;
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3DPie.Pan;

        #region Public constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsPie3D()
        {
            this.indprivate_init();
        }

        #endregion Public constructor


        #region Public constructor with owner
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">
        /// Owner of this object.
        /// Pie3D.
        /// </param>
        [Description("Constructor.")]
        public ZoomPanOptionsPie3D(ViewPie3D owner)
            : base(owner)
        {
            // Stored after the base constructor has run. GetAutoFitRange reads the series list
            // through this owner, and the parameterless constructor leaves it unset.
            this.m_owner = owner;
            this.indprivate_init();
        }

        #endregion Public constructor with owner


        #region Protected dispose
        /// <summary>
        /// Called by base class Component.Dispose().
        /// </summary>
        /// <param name="disposing">
        /// Whether this object is disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Derived object and resources dereference and dispose here.
            this.m_owner = null;
            // The owner reference is dropped before the base class disposes.
            base.Dispose(disposing);
        }

        #endregion Protected dispose

        #region Private constructor

        private void indprivate_init()
        {
            // Object initialization.
        }

        #endregion Private constructor

        #region Private methods
        /// <summary>
        /// Called when DevicePrimaryButtonAction property has changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        internal static void UpDownActionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps m_mouseButtonActionLeft equal to DevicePrimaryButtonAction, so code can read
            // the field without GetValue. Unlike the bar and bitmap options, none of the three
            // button handlers requests a redraw.
            ZoomPanOptionsPie3D src = (ZoomPanOptionsPie3D)sender;
            UserInteractiveDeviceButtonAction3DPie eNewValue = (UserInteractiveDeviceButtonAction3DPie)e.NewValue;
            if (src.m_mouseButtonActionLeft == eNewValue)
            {
                return;
            }
            src.m_mouseButtonActionLeft = eNewValue;
        }


        /// <summary>
        /// Mirrors DeviceTertiaryButtonAction into m_mouseButtonActionMiddle.
        /// </summary>
        internal static void ActionMiddleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanOptionsPie3D src = (ZoomPanOptionsPie3D)sender;
            UserInteractiveDeviceButtonAction3DPie eNewValue = (UserInteractiveDeviceButtonAction3DPie)e.NewValue;
            if (src.m_mouseButtonActionMiddle == eNewValue)
            {
                return;
            }
            src.m_mouseButtonActionMiddle = eNewValue;
        }

        /// <summary>
        /// Mirrors DeviceSecondaryButtonAction into m_mouseButtonActionRight.
        /// </summary>
        internal static void ActionRightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanOptionsPie3D src = (ZoomPanOptionsPie3D)sender;
            UserInteractiveDeviceButtonAction3DPie eNewValue = (UserInteractiveDeviceButtonAction3DPie)e.NewValue;
            if (src.m_mouseButtonActionRight == eNewValue)
            {
                return;
            }
            src.m_mouseButtonActionRight = eNewValue;
        }

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Gets the combined minimum and maximum values of all series in the view.
        /// The base level of bar series is included in the Y range.
        /// </summary>
        /// <param name="minimum">Minimum auto-fit range point</param>
        /// <param name="maximum">Maximum auto-fit range point</param>
        /// <returns>
        /// <code> True </code> if at least one series returned its minimum and maximum values.
        /// <code> False </code> otherwise.
        /// </returns>
        public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
        {
            // With this unset, the result is an empty range and the method returns false. The
            // minimum is double.MaxValue and the maximum is double.MinValue on every axis, so any
            // later min/max merge replaces both.
            if (m_owner == null)
            {
                minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
                maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
                return false;
            }
            // All-zero points are what the caller gets when the view has no series.
            minimum = new PointDouble3D();
            maximum = new PointDouble3D();
            List<Series3D.SeriesBase3D> ary = (m_owner as ElvaRo.WPF.ChartingMVVM.Views.View3D.View3DBase).GetAllSeries();
            if (0 < ary.Count)
            {
                double dMinX = double.MaxValue;
                double dMinY = double.MaxValue;
                double dMinZ = double.MaxValue;
                double dMaxX = double.MinValue;
                double dMaxY = double.MinValue;
                double dMaxZ = double.MinValue;
                int nSize = ary.Count;
                bool bFoundFlg = false;
                for (int i = 0; i < nSize; i++)
                {
                    Series3D.SeriesBase3D objSerie = ary[i];
                    // The out parameters serve as scratch space for each series. Their final
                    // values are written back only after the loop.
                    if (objSerie.GetMinMaxValues(out minimum, out maximum))
                    {
                        // Per-axis union. For example, series ranges X 0..5 and X -2..3 give X
                        // -2..5.
                        if (minimum.X < dMinX)
                        {
                            dMinX = minimum.X;
                        }
                        if (minimum.Y < dMinY)
                        {
                            dMinY = minimum.Y;
                        }
                        if (minimum.Z < dMinZ)
                        {
                            dMinZ = minimum.Z;
                        }
                        if (dMaxX < maximum.X)
                        {
                            dMaxX = maximum.X;
                        }
                        if (dMaxY < maximum.Y)
                        {
                            dMaxY = maximum.Y;
                        }
                        if (dMaxZ < maximum.Z)
                        {
                            dMaxZ = maximum.Z;
                        }
                        bFoundFlg = true;
                    }
                    // Bar series have MinMax values 0, 0, 0 always.
                    // That should be taken into account when fitting autofit range.
                    if (objSerie is Series3D.BarSeries3D)
                    {
                        // The base level is folded in whether or not GetMinMaxValues succeeded.
                        // Below the current minimum it lowers only the Y minimum; otherwise it may
                        // raise the Y maximum. For example, values Y 2..8 with base level 0 give Y
                        // 0..8, and base level 10 gives Y 2..10.
                        double dBaseLevel = (objSerie as Series3D.BarSeries3D).m_dBaseLevel;
                        if (dBaseLevel < dMinY)
                        {
                            dMinY = dBaseLevel;
                        }
                        else if (dMaxY < dBaseLevel)
                        {
                            dMaxY = dBaseLevel;
                        }
                    }
                }
                // If no series reported values, X and Z still hold double.MaxValue and
                // double.MinValue here, and Y may hold only bar base levels.
                minimum.X = dMinX;
                minimum.Y = dMinY;
                minimum.Z = dMinZ;
                maximum.X = dMaxX;
                maximum.Y = dMaxY;
                maximum.Z = dMaxZ;
                // True only if at least one series' GetMinMaxValues succeeded. Bar base levels
                // alone do not make it true.
                return bFoundFlg;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns string that describes current values.
        /// </summary>
        /// <returns>
        /// String with current values.
        /// </returns>
        public override string ToString()
        {
            return "";
        }

        #endregion Public methods

        #region Freezable impl

        /// <summary>
        /// Static property that defines DevicePrimaryButtonAction property.
        /// </summary>
        public static readonly DependencyProperty DevicePrimaryButtonActionProperty = DependencyProperty.Register(
            "DevicePrimaryButtonAction", 
            typeof(UserInteractiveDeviceButtonAction3DPie), 
            typeof(ZoomPanOptionsPie3D), 
            new PropertyMetadata(UserInteractiveDeviceButtonAction3DPie.Rotate, ZoomPanOptionsPie3D.UpDownActionChanged));



        /// <summary>
        /// Static property that defines DeviceTertiaryButtonAction property.
        /// </summary>
        public static readonly DependencyProperty TertiaryDeviceButtonActionProperty = DependencyProperty.Register(
            "TertiaryDeviceButtonAction",
            typeof(UserInteractiveDeviceButtonAction3DPie),
            typeof(ZoomPanOptionsPie3D),
            new PropertyMetadata(UserInteractiveDeviceButtonAction3DPie.Pan, ZoomPanOptionsPie3D.ActionMiddleChanged));
        /// <summary>
        /// Gets or sets user device primary button action.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="DevicePrimaryButtonActionProperty"/>
        [Description("Gets or sets user device primary button action. This is a dependency property.")]
        public UserInteractiveDeviceButtonAction3DPie DevicePrimaryButtonAction
        {
            get
            {
                return (UserInteractiveDeviceButtonAction3DPie)(base.GetValue(DevicePrimaryButtonActionProperty));
            }
            set
            {
                base.SetValue(DevicePrimaryButtonActionProperty, value);
            }
        }



        /// <summary>
        /// Gets or sets user device tertiary button action.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="TertiaryDeviceButtonActionProperty"/>
        [Description("Gets or sets user device tertiary button action. This is a dependency property.")]
        public UserInteractiveDeviceButtonAction3DPie DeviceTertiaryButtonAction
        {
            get
            {
                return (UserInteractiveDeviceButtonAction3DPie)(base.GetValue(TertiaryDeviceButtonActionProperty));
            }
            set
            {
                base.SetValue(TertiaryDeviceButtonActionProperty, value);
            }
        }
        /// <summary>
        /// Static property that defines DeviceSecondaryButtonAction property.
        /// </summary>
        private static readonly DependencyProperty DeviceSecondaryButtonActionProperty = DependencyProperty.Register(
            "DeviceSecondaryButtonAction", 
            typeof(UserInteractiveDeviceButtonAction3DPie), 
            typeof(ZoomPanOptionsPie3D), 
            new PropertyMetadata(UserInteractiveDeviceButtonAction3DPie.Pan, ZoomPanOptionsPie3D.ActionRightChanged));
        /// <summary>
        /// Gets or sets user device secondary button action.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="DeviceSecondaryButtonActionProperty"/>
        [Description("Gets or sets user device secondary button action. This is a dependency property.")]
        public UserInteractiveDeviceButtonAction3DPie DeviceSecondaryButtonAction
        {
            get
            {
                return (UserInteractiveDeviceButtonAction3DPie)(base.GetValue(DeviceSecondaryButtonActionProperty));
            }
            set
            {
                base.SetValue(DeviceSecondaryButtonActionProperty, value);
            }
        }

        /// <summary>
        /// Describes how to create instance of ZoomPanOptionsPie3D.
        /// </summary>
        /// <returns>
        /// Instance of ZoomPanOptionsPie3D.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // The new instance has no owner. ClonePrivates copies one in from the source.
            return new ZoomPanOptionsPie3D();
        }

        /// <summary>
        /// Describes how to clone private fields of ZoomPanOptionsPie3D.
        /// </summary>
        /// <param name="sourceFreezable">
        /// Instance of source object.
        /// </param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // The owner is shared, not duplicated, so a clone reads the same view's series in
            // GetAutoFitRange.
            base.ClonePrivates(sourceFreezable);
            // Copy private fields here.
            this.m_owner = (sourceFreezable as ZoomPanOptionsPie3D).m_owner;
        }

        #endregion Freezable impl
    }
}
