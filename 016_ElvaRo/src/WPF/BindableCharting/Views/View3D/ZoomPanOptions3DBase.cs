using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

#pragma warning disable 1591
namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Zoom, pan and rotation options for View3D
    /// </summary>
    [Serializable]
    [Description("Zoom, pan and rotation options for View3D")]
    public class ZoomPanOptions3DBase : ChartNode
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptions3DBase() : this(null) { }

        /// <summary>
        /// This owner means the parent/owner that contains panel.
        /// </summary>
        [NonSerialized]
        internal View3DBase ownerView;
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptions3DBase(View3DBase owner) : base(owner) { ownerView = owner; }

        /// <summary>
        /// Clear data.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The owner reference is dropped before base disposal so this options object no longer
            // points at a view that is being torn down.
            ownerView = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Register.
        /// </summary>
        /// <param name="node"></param>
        internal override bool SetSubNodeOwners(IChartNodeInt node)
        {
            // The base result is returned unchanged; only the cached owner is refreshed, and it
            // becomes null when the new node is not a View3DBase.
            bool wasRegistrationChange = base.SetSubNodeOwners(node);
            ownerView = node as View3DBase;
            return wasRegistrationChange;
        }

        /// <summary>
        /// Initializes values for non-serialized fields after deserialization.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void InitializeAfterDeserialization(System.Runtime.Serialization.StreamingContext context)
        {
            // The static default is marked NonSerialized, so it is reassigned here after
            // deserialization to keep it at a padding of 30 on every side.
            defaultZoomPadding = new Thickness(30);
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        internal static void OnDevicePrimaryButtonDoubleClickActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomPanOptions3DBase).m_leftDoubleClickAction = (DoubleClickAction3D)e.NewValue;
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        internal static void OnPanSensitivityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes the callback is only registered for ZoomPanOptions3DBase; any other
            // sender would give a null reference here.
            ZoomPanOptions3DBase owner = d as ZoomPanOptions3DBase;
            // The value has already passed CoercePanSensitivity, so it is never negative.
            double value = (double)e.NewValue;
            owner.m_dPanSensitivity = value;
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        internal static void OnRotationSensitivityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value has already passed CoerceRotationSensitivity, so it is never negative.
            ZoomPanOptions3DBase owner = d as ZoomPanOptions3DBase;
            double value = (double)e.NewValue;
            owner.m_dRotationSensitivity = value;
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        internal static void OnWheelZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value has already passed CoerceWheelZoomFactor, so it is at least 0.001.
            ZoomPanOptions3DBase owner = d as ZoomPanOptions3DBase;
            double value = (double)e.NewValue;
            owner.m_dZoomFactor = value;
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        internal static void OnAllowWheelZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomPanOptions3DBase).m_bAllowZoom = (bool)e.NewValue;
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        private static void OnZoomPaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The field mirror is updated before the view is notified, so the view reads the new
            // padding when it recalculates.
            ZoomPanOptions3DBase zoomPanOptions = d as ZoomPanOptions3DBase;
            zoomPanOptions.m_ppZoomPadding = (Thickness)e.NewValue;
            // A view is notified only when the parent node is a View3DBase; under any other parent
            // only the field changes.
            if (zoomPanOptions.m_owner is View3DBase)
            {
                (zoomPanOptions.m_owner as View3DBase).MarginChangeByClipping(); // recomputes the zoom-pad area from the new padding (CalcMarginEffects)
            }
        }

        /// <summary>
        /// Coerce function for <see cref="PanSensitivity"/>.
        /// </summary>
        internal static object CoercePanSensitivity(DependencyObject d, object dPanSensitivity)
        {
            // Negative sensitivities are clamped to 0, which the other comparisons let through
            // unchanged; for example -2 becomes 0 and 0.5 stays 0.5.
            double value = (double)dPanSensitivity;
            if (value < 0)
                value = 0;
            return value;
        }

        /// <summary>
        /// Coerce function for <see cref="RotationSensitivity"/>.
        /// </summary>
        internal static object CoerceRotationSensitivity(DependencyObject d, object dRotationSensitivity)
        {
            // Same rule as pan sensitivity: negative values become 0 and everything else passes
            // through.
            double value = (double)dRotationSensitivity;
            if (value < 0)
                value = 0;
            return value;
        }

        /// <summary>
        /// Coerce function for <see cref="WheelZoomFactor"/>.
        /// </summary>
        internal static object CoerceWheelZoomFactor(DependencyObject d, object dWheelZoomFactor)
        {
            // The floor of 0.001 keeps the factor strictly positive, so a zoom step never
            // multiplies by zero or a negative number; for example 0 becomes 0.001.
            double value = (double)dWheelZoomFactor;
            if (value < 0.001)
                value = 0.001;
            return value;
        }

        /// <summary>
        /// Coerce function limiting the value to at least 1.
        /// </summary>
        internal static object CoerceAtLeastOne(DependencyObject d, object baseValue)
        {
            // Values below 1 are raised to 1; for example 0.4 becomes 1 and 2.5 stays 2.5.
            double value = (double)baseValue;
            if (value < 1)
                value = 1;
            return value;
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        internal static void OnMultiTouchZoomEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomPanOptions3DBase).m_bMultiTouchZoomEnabled = (bool)e.NewValue;
        }

        /// <summary>
        /// Dependency property callback function.
        /// </summary>
        internal static void OnMultiTouchPanEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomPanOptions3DBase).m_bMultiTouchPanEnabled = (bool)e.NewValue;
        }

        /// <summary>
        /// This field is static, so serialization would skip it anyway; the shared default is also
        /// used by the metadata and the m_ppZoomPadding initializer.
        /// </summary>
        [NonSerialized]
        static Thickness defaultZoomPadding = new Thickness(30);

        /// <summary>
        /// Left double click action. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty DevicePrimaryButtonDoubleClickActionProperty =
               DependencyProperty.Register(
                   jjkxj.mudtt(75288),
                   typeof(DoubleClickAction3D),
                   typeof(ZoomPanOptions3DBase)
                     , new PropertyMetadata(DoubleClickAction3D.ZoomToDataAndLabelsArea, new PropertyChangedCallback(OnDevicePrimaryButtonDoubleClickActionChanged)));

        /// <summary>
        /// Gets or sets pan sensitivity. 1 = normal sensitivity. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty PanSensitivityProperty = ChartNode.RegisterDependencyProperty<double, ZoomPanOptions3DBase>(jjkxj.mudtt(75389), 1d, new PropertyChangedCallback(OnPanSensitivityChanged), new ChartNode.CoerceValueDelegate(CoercePanSensitivity), null);

        /// <summary>
        /// Gets or sets rotation sensitivity. 1 = normal sensitivity. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationSensitivityProperty = ChartNode.RegisterDependencyProperty<double, ZoomPanOptions3DBase>(jjkxj.mudtt(75340), 1d, new PropertyChangedCallback(OnRotationSensitivityChanged), new ChartNode.CoerceValueDelegate(CoerceRotationSensitivity), null);

        /// <summary>
        /// Gets or sets user interactive device wheel zoom factor. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty WheelZoomFactorProperty = ChartNode.RegisterDependencyProperty<double, ZoomPanOptions3DBase>(jjkxj.mudtt(75344), 1.1, new PropertyChangedCallback(OnWheelZoomFactorChanged), new ChartNode.CoerceValueDelegate(CoerceWheelZoomFactor), null);

        /// <summary>
        /// Gets or sets if allow zoom in / out with user interactive device wheel. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowWheelZoomProperty =
               DependencyProperty.Register(
                   jjkxj.mudtt(75424),
                   typeof(bool),
                   typeof(ZoomPanOptions3DBase)
                     , new PropertyMetadata(true, new PropertyChangedCallback(OnAllowWheelZoomChanged)));

        /// <summary>
        /// Sets multitouch zooming enable or disable.
        /// </summary>
        public static readonly DependencyProperty MultiTouchZoomEnabledProperty =
              DependencyProperty.Register(
                  jjkxj.mudtt(75455),
                  typeof(bool),
                  typeof(ZoomPanOptions3DBase)
                    , new PropertyMetadata((true), new PropertyChangedCallback(OnMultiTouchZoomEnabledChanged)));

        /// <summary>
        /// Sets multitouch pan enable or disable.
        /// </summary>
        public static readonly DependencyProperty MultiTouchPanEnabledProperty =
                DependencyProperty.Register(
                    jjkxj.mudtt(75397),
                    typeof(bool),
                    typeof(ZoomPanOptions3DBase)
                      , new PropertyMetadata((true), new PropertyChangedCallback(OnMultiTouchPanEnabledChanged)));

        /// <summary>
        /// Padding affecting zooming operations. The space left between the zoom area and the margins.
        /// </summary>
        public static readonly DependencyProperty ZoomPaddingProperty =
                DependencyProperty.Register(
                    jjkxj.mudtt(75498),
                    typeof(Thickness),
                    typeof(ZoomPanOptions3DBase)
                      , new PropertyMetadata(defaultZoomPadding, new PropertyChangedCallback(OnZoomPaddingChanged)));

        /// <summary>
        /// Multi touch sensitivity.
        /// </summary>
        internal double m_dMultiTouchSensitivity = 1.1;

        /// <summary>
        /// Zoom padding.
        /// </summary>
        internal Thickness m_ppZoomPadding = defaultZoomPadding;

        /// <summary>
        /// Left click action mode
        /// </summary>
        internal DoubleClickAction3D m_leftDoubleClickAction = DoubleClickAction3D.ZoomToDataAndLabelsArea;

        /// <summary>
        /// Pan sensitivity.
        /// </summary>
        internal double m_dPanSensitivity = 1;

        /// <summary>
        /// Rotation sensitivity.
        /// </summary>
        internal double m_dRotationSensitivity = 1;

        /// <summary>
        /// Zoom factor.
        /// </summary>
        internal double m_dZoomFactor = 1.1;

        /// <summary>
        /// If to allow zooming at all.
        /// </summary>
        internal bool m_bAllowZoom = true;

        /// <summary>
        /// If multitouch zoom is enabled.
        /// </summary>
        internal bool m_bMultiTouchZoomEnabled = true;

        /// <summary>
        /// If multitouch pan is enabled.
        /// </summary>
        internal bool m_bMultiTouchPanEnabled = true;

        /// <summary>
        /// Gets or sets user interactive device primary button double click action
        /// </summary>
        [Description("User interactive device primary button double click action")]
        public DoubleClickAction3D DevicePrimaryButtonDoubleClickAction
        {
            // The m_ fields mirror these dependency properties and are updated only by the change
            // callbacks, so code that reads the fields depends on those callbacks running.
            get { return (DoubleClickAction3D)GetValue(DevicePrimaryButtonDoubleClickActionProperty); }
            set { SetValue(DevicePrimaryButtonDoubleClickActionProperty, value); }
        }

        /// <summary>
        /// Gets or sets pan sensitivity. 1 = normal sensitivity. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pan sensitivity. 1 = normal sensitivity. This is a dependency property.")]
        public double PanSensitivity
        {
            get { return (double)GetValue(PanSensitivityProperty); }
            set { SetValue(PanSensitivityProperty, value); }
        }

        /// <summary>
        /// Gets or sets rotation sensitivity. 1 = normal sensitivity. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotation sensitivity. 1 = normal sensitivity. This is a dependency property.")]
        public double RotationSensitivity
        {
            get { return (double)GetValue(RotationSensitivityProperty); }
            set { SetValue(RotationSensitivityProperty, value); }
        }

        /// <summary>
        /// Gets or sets user interactive device wheel zoom factor. This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device wheel zoom factor. This is a dependency property.")]
        public double WheelZoomFactor
        {
            get { return (double)GetValue(WheelZoomFactorProperty); }
            set { SetValue(WheelZoomFactorProperty, value); }
        }

        /// <summary>
        /// Gets or sets if allow zoom in / out with user interactive device wheel. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if allow zoom in / out with user interactive device wheel. This is a dependency property.")]
        public bool AllowWheelZoom
        {
            get { return (bool)GetValue(AllowWheelZoomProperty); }
            set { SetValue(AllowWheelZoomProperty, value); }
        }

        /// <summary>
        /// Gets or sets if enable multitouch zooming. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enable multitouch zooming. This is a dependency property.")]
        public bool MultiTouchZoomEnabled
        {
            get => (bool)GetValue(MultiTouchZoomEnabledProperty);
            set => SetValue(MultiTouchZoomEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets if enable multitouch panning. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enable multitouch panning. This is a dependency property.")]
        [DefaultValue(true)]
        public bool MultiTouchPanEnabled
        {
            get => (bool)GetValue(MultiTouchPanEnabledProperty);
            set => SetValue(MultiTouchPanEnabledProperty, value);
        }

        /// <summary>
        /// Padding affecting zooming operations.
        /// </summary>
        [Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
        public Thickness ZoomPadding
        {
            get => (Thickness)GetValue(ZoomPaddingProperty);
            set => SetValue(ZoomPaddingProperty, value);
        }

        /// <summary>
        /// Creates a new instance of object without copying the events.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance of this exact type; ClonePrivates then
            // copies the owner reference across.
            return new ZoomPanOptions3DBase();
        }

        /// <summary>
        /// Copies non-public fields.
        /// </summary>
        /// <param name="sourceFreezable">Source object.</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // The clone shares the source's owner view instead of getting a copy of it.
            ownerView = (sourceFreezable as ZoomPanOptions3DBase).ownerView;
        }
    }
}
#pragma warning restore 1591
