using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.BindableCharting.Views.ViewPie3D
{
    using global::ElvaRo.WPF.BindableCharting.Views.View3D;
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
            this.InitializeInstance();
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
            // Stored after the base constructor has run; the parameterless constructor leaves it unset.
            this.m_owner = owner;
            this.InitializeInstance();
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

        private void InitializeInstance()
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

        // View3D's ZoomPanOptions3D holds the auto-fit range.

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
            // The owner is shared, not duplicated.
            base.ClonePrivates(sourceFreezable);
            // Copy private fields here.
            this.m_owner = (sourceFreezable as ZoomPanOptionsPie3D).m_owner;
        }

        #endregion Freezable impl
    }
}
