using System;
using System.Windows;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Options node owned by a ViewXY. Each dependency property is mirrored into an internal m_
    /// field by its change callback, so internal code reads the field instead of calling GetValue.
    /// </summary>
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Serializable]
    [Description("Zoom, pan options for ViewXY.")]
    public class ZoomPanOptions : ZoomPanOptionsBase
    {
        #region DependencyProperties

        /// <summary>
        /// Metadata default is null. The constructor replaces it with a fresh instance through
        /// SetCurrentValue, so each options object gets its own AutoYFit rather than sharing a
        /// static default.
        /// </summary>
        public static readonly DependencyProperty AutoYFitProperty =
            DependencyProperty.Register("AutoYFit", typeof(AutoYFit), typeof(ZoomPanOptions), new PropertyMetadata(null, AutoYFitChanged));
        public static readonly DependencyProperty AspectRatioOptionsProperty =
            DependencyProperty.Register("AspectRatioOptions", typeof(AspectRatioOptions), typeof(ZoomPanOptions), new PropertyMetadata(null, AspectRatioOptionsChanged));
        public static readonly DependencyProperty WheelZoomingProperty =
            DependencyProperty.Register("WheelZooming", typeof(WheelZooming), typeof(ZoomPanOptions), new PropertyMetadata(WheelZooming.HorizontalAndVertical, MouseWheelZoomingChanged));
        public static readonly DependencyProperty RectangleZoomModeProperty =
            DependencyProperty.Register("RectangleZoomMode", typeof(RectangleZoomMode), typeof(ZoomPanOptions), new PropertyMetadata(RectangleZoomMode.HorizontalAndVertical, RectangleZoomModeChanged));
        /// <summary>
        /// Registered with ZoomPanOptionsBase as the owner type, like the other properties down to
        /// RectangleZoomLimitInsideGraph, while the callbacks cast the target to ZoomPanOptions.
        /// </summary>
        public static readonly DependencyProperty AltEnabledProperty =
            DependencyProperty.Register("AltEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, AltEnabledChanged));
        public static readonly DependencyProperty ShiftEnabledProperty =
            DependencyProperty.Register("ShiftEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, ShiftEnabledChanged));
        public static readonly DependencyProperty CtrlEnabledProperty =
            DependencyProperty.Register("CtrlEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, CtrlEnabledChanged));
        public static readonly DependencyProperty IgnoreZerosInLogFitProperty =
            DependencyProperty.Register("IgnoreZerosInLogFit", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(false, IgnoreZerosInLogFitChanged));
        public static readonly DependencyProperty MultiTouchZoomEnabledProperty =
            DependencyProperty.Register("MultiTouchZoomEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, MultiTouchZoomEnabledChanged));
        public static readonly DependencyProperty MultiTouchPanEnabledProperty =
            DependencyProperty.Register("MultiTouchPanEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, MultiTouchPanEnabledChanged));
        public static readonly DependencyProperty MultiTouchSensitivityProperty =
            DependencyProperty.Register("MultiTouchSensitivity", typeof(double), typeof(ZoomPanOptionsBase), new PropertyMetadata(2.0, MultiTouchSensitivityChanged));
        public static readonly DependencyProperty MultiTouchZoomDirectionProperty =
            DependencyProperty.Register("MultiTouchZoomDirection", typeof(MultiTouchZoomDirection), typeof(ZoomPanOptionsBase), new PropertyMetadata(MultiTouchZoomDirection.Rails, MultiTouchZoomDirectionChanged));
        public static readonly DependencyProperty RectangleZoomUnitsLinkYAxesProperty =
            DependencyProperty.Register("RectangleZoomUnitsLinkYAxes", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(false, RectangleZoomUnitsLinkYAxesChanged));

        public static readonly DependencyProperty ViewFitYMarginPixelsProperty = ChartNode.RegisterDependencyProperty<int, ZoomPanOptionsBase>("ViewFitYMarginPixels", 0, ViewFitYMarginPixelsChanged);
        public static readonly DependencyProperty RectangleZoomLimitInsideGraphProperty =
            DependencyProperty.Register("RectangleZoomLimitInsideGraph", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(false, RectangleZoomLimitInsideGraphChanged));

        public static readonly DependencyProperty PanDirectionProperty =
            DependencyProperty.Register("PanDirection", typeof(PanDirection), typeof(ZoomPanOptions), new PropertyMetadata(PanDirection.Both, PanDirectionChanged));
        /// <summary>
        /// The registered name "RightToLeftZoomActionXY" differs from the CLR property name
        /// RightToLeftZoomAction.
        /// </summary>
        public static readonly DependencyProperty RightToLeftZoomActionProperty = DependencyProperty.Register("RightToLeftZoomActionXY", typeof(RightToLeftZoomActionXY), typeof(ZoomPanOptions), new PropertyMetadata(RightToLeftZoomActionXY.ZoomToFit, RightToLeftZoomActionChanged));
        public static readonly DependencyProperty AxisWheelActionProperty =
            DependencyProperty.Register("AxisWheelAction", typeof(AxisWheelAction), typeof(ZoomPanOptions), new PropertyMetadata(AxisWheelAction.Pan, AxisMouseWheelActionChanged));

        #endregion

        #region Private data

        /// <summary>
        /// Field defaults must match the metadata defaults above. A change callback only runs when
        /// a value differs from the default, so a mismatch would leave the field out of step.
        /// </summary>
        internal AutoYFit m_autoYFit = null;
        internal AspectRatioOptions m_aspectRatio = null;

        internal WheelZooming m_mouseWheelZooming = WheelZooming.HorizontalAndVertical;
        internal RectangleZoomMode m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;

        internal bool m_bAltEnabled = true;
        internal bool m_bShiftEnabled = true;
        internal bool m_bCtrlEnabled = true;
        internal bool m_bIgnoreZerosInLogFit = false;
        internal bool m_bMultiTouchZoomEnabled = true;
        internal bool m_bMultiTouchPanEnabled = true;
        internal double m_dMultiTouchSensitivity = 2.0;
        internal MultiTouchZoomDirection m_multiTouchZoomDirection = MultiTouchZoomDirection.Rails;
        internal bool m_bRectangleZoomUnitsLinkYAxes = false;
        internal PanDirection m_panDirection = PanDirection.Both;
        internal RightToLeftZoomActionXY m_rightToLeftZoomAction = RightToLeftZoomActionXY.ZoomToFit;

        internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;

        internal int m_iViewFitYMarginPixels = 0;
        internal bool m_bRectangleZoomLimitInsideGraph = false;
        #endregion

        /// <summary>
        /// The parameterless constructor passes a null owner; ownership can be assigned later
        /// through anglb.
        /// </summary>
        public ZoomPanOptions()
            : this(null)
        {

        }

        [Description("Constructor.")]
        public ZoomPanOptions(ViewXY owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Sub-options are created here so that GetValue never returns the null metadata default
        /// after construction.
        /// </summary>
        private void Construct()
        {
            CreateAspectRatio();
            CreateAutoYFit();
        }

        /// <summary>
        /// Re-parents both sub-options to this node, recreating either one if it has been nulled.
        /// Creating one counts as a change, so the method reports true.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool fired = base.SetSubNodeOwners(ownerNode);
            if (m_autoYFit != null)
            {
                fired |= m_autoYFit.SetSubNodeOwners(this);
            }
            else
            {
                CreateAutoYFit();
                fired = true;
            }
            if (m_aspectRatio != null)
            {
                fired |= m_aspectRatio.SetSubNodeOwners(this);
            }
            else
            {
                CreateAspectRatio();
                fired = true;
            }
            return fired;
        }

        /// <summary>
        /// Fields are nulled even when disposing is false, so a later anglb would
        /// recreate both sub-options.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_autoYFit != null) { m_autoYFit.Dispose(); }
                if (m_aspectRatio != null) { m_aspectRatio.Dispose(); }
            }
            m_autoYFit = null;
            m_aspectRatio = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Any previous instance is disposed before it is replaced, so only one AutoYFit is ever
        /// owned at a time.
        /// </summary>
        private void CreateAutoYFit()
        {
            if (m_autoYFit != null) { m_autoYFit.Dispose(); }
            m_autoYFit = new AutoYFit(this);
            // Initialize default value.
            m_autoYFit.m_bEnabled = false;
            // The fields are set first and then pushed into the dependency properties. Both views
            // start equal: disabled, Y axes not all targeted, update interval 100 ms.
            m_autoYFit.m_bTargetAllYAxes = false;
            m_autoYFit.m_uiUpdateIntervalMs = 100;
            m_autoYFit.SetCurrentValue(AutoYFit.EnabledProperty, m_autoYFit.m_bEnabled);
            m_autoYFit.SetCurrentValue(AutoYFit.TargetAllYAxesProperty, m_autoYFit.m_bTargetAllYAxes);
            m_autoYFit.SetCurrentValue(AutoYFit.UpdateIntervalProperty, m_autoYFit.m_uiUpdateIntervalMs);

            // SetCurrentValue keeps any binding or local value on AutoYFitProperty. Its callback
            // reaches SetAutoYFit with the same instance, so nothing is disposed.
            SetCurrentValue(AutoYFitProperty, m_autoYFit);
        }

        private void CreateAspectRatio()
        {
            if (m_aspectRatio != null) { m_aspectRatio.Dispose(); }
            m_aspectRatio = new AspectRatioOptions(this);
            SetCurrentValue(AspectRatioOptionsProperty, m_aspectRatio);
        }

        /// <summary>
        /// Disposes the old instance only when it is replaced by a different one. A null value is
        /// never stored; a new default instance is created instead.
        /// </summary>
        private void SetAutoYFit(AutoYFit value)
        {
            if (m_autoYFit != null && m_autoYFit != value)
            {
                m_autoYFit.Dispose();
            }
            m_autoYFit = value;
            if (m_autoYFit != null)
            {
                m_autoYFit.SetSubNodeOwners(this);
            }
            else
            {
                CreateAutoYFit();
            }
        }

        /// <summary>
        /// Same replacement rule as SetAutoYFit. A null value gives a fresh default
        /// AspectRatioOptions.
        /// </summary>
        private void SetAspectRatioOptions(AspectRatioOptions value)
        {
            if (m_aspectRatio != null && m_aspectRatio != value)
            {
                m_aspectRatio.Dispose();
            }
            m_aspectRatio = value;
            if (m_aspectRatio != null)
            {
                m_aspectRatio.SetSubNodeOwners(this);
            }
            else
            {
                CreateAspectRatio();
            }
        }

        /// <summary>
        /// True only for the three About...ZoomOrigin modes. Unknown enum values count as not
        /// around origin.
        /// </summary>
        internal bool IsZoomingAroundOrigin()
        {
            switch (m_rectangleZoomMode)
            {
                case RectangleZoomMode.HorizontalAndVertical:
                case RectangleZoomMode.Vertical:
                case RectangleZoomMode.Horizontal:
                    return false;
                case RectangleZoomMode.AboutXYZoomOrigin:
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only plain Horizontal mode fixes Y. AboutXAxisZoomOrigin also zooms horizontally but
        /// returns false here.
        /// </summary>
        internal bool IsYAxisFixedOnZooming()
        {
            return m_rectangleZoomMode == RectangleZoomMode.Horizontal;
        }

        /// <summary>
        /// Reduces a mode to its direction alone by dropping the origin flag. For example,
        /// AboutYAxisZoomOrigin gives Vertical.
        /// </summary>
        RectangleZoomMode GetRectangleZoomDirectionFromRectangleZoomMode()
        {
            switch (m_rectangleZoomMode)
            {
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                case RectangleZoomMode.Horizontal:
                    return RectangleZoomMode.Horizontal;
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                case RectangleZoomMode.Vertical:
                    return RectangleZoomMode.Vertical;
                case RectangleZoomMode.AboutXYZoomOrigin:
                case RectangleZoomMode.HorizontalAndVertical:
                    return RectangleZoomMode.HorizontalAndVertical;
                default:
                    return RectangleZoomMode.HorizontalAndVertical;
            }
        }

        /// <summary>
        /// Combines a direction with the origin flag into one mode. For example, Horizontal with
        /// true gives AboutXAxisZoomOrigin. An unrecognised direction leaves the mode unchanged.
        /// </summary>
        void UpdateRectangleZoomModeFromObsoleteRectangleZoomDirection(RectangleZoomMode value, bool isZoomingAroundOrigin)
        {
            switch (value)
            {
                case RectangleZoomMode.HorizontalAndVertical:
                    if (isZoomingAroundOrigin)
                    {
                        m_rectangleZoomMode = RectangleZoomMode.AboutXYZoomOrigin;
                    }
                    else
                    {
                        m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
                    }
                    break;
                case RectangleZoomMode.Horizontal:
                    if (isZoomingAroundOrigin)
                    {
                        m_rectangleZoomMode = RectangleZoomMode.AboutXAxisZoomOrigin;
                    }
                    else
                    {
                        m_rectangleZoomMode = RectangleZoomMode.Horizontal;
                    }
                    break;
                case RectangleZoomMode.Vertical:
                    if (isZoomingAroundOrigin)
                    {
                        m_rectangleZoomMode = RectangleZoomMode.AboutYAxisZoomOrigin;
                    }
                    else
                    {
                        m_rectangleZoomMode = RectangleZoomMode.Vertical;
                    }
                    break;
                default:
                    break;
            }

            CheckAspectRatioAndZoomModeForConflicts();
        }

        internal void CheckAspectRatioAndZoomModeForConflicts()
        {
            // Only warns and changes nothing. With an aspect ratio active, Horizontal and Vertical
            // modes give way to the aspect ratio. Without a chart the conflict is silent.
            if (m_aspectRatio != null && m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
            {
                switch (m_rectangleZoomMode)
                {
                    case RectangleZoomMode.Horizontal:
                    case RectangleZoomMode.Vertical:
                        if (m_chart != null)
                        {
                            m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "Setting Horizontal or Vertical modes for zooming with aspect ratio is ignored. Aspect ratio is used.");
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        static void AutoYFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).SetAutoYFit((AutoYFit)e.NewValue);
        }

        static void AspectRatioOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanOptions o = (ZoomPanOptions)d;
            AspectRatioOptions value = (AspectRatioOptions)e.NewValue;
            // Skips the reassignment and redraw when the callback carries the instance already
            // held, as when CreateAspectRatio pushes it through SetCurrentValue.
            if (o.m_aspectRatio == value)
            {
                return;
            }
            o.SetAspectRatioOptions(value);
            o.InvalidateChart();
        }
        static void MouseWheelZoomingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_mouseWheelZooming = (WheelZooming)e.NewValue;
        }
        /// <summary>
        /// Keeps the direction from the current mode and replaces only the origin flag, then writes
        /// the combined mode back to the property.
        /// </summary>
        static void RectangleZoomAboutOriginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // m_rectangleZoomMode should be updated by this, in order to maintain backward compatibility.
            ZoomPanOptions zpo = (ZoomPanOptions)d;
            // This callback and RectangleZoomDirectionChanged are not referenced by any property
            // registered here.
            bool isZoomingAroundOrigin = (bool)e.NewValue;
            zpo.UpdateRectangleZoomModeFromObsoleteRectangleZoomDirection(zpo.GetRectangleZoomDirectionFromRectangleZoomMode(), isZoomingAroundOrigin);
            zpo.SetCurrentValue(ZoomPanOptions.RectangleZoomModeProperty, zpo.m_rectangleZoomMode);
        }
        /// <summary>
        /// Keeps the current origin flag and replaces only the direction.
        /// </summary>
        static void RectangleZoomDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanOptions zpo = (ZoomPanOptions)d;
            RectangleZoomMode rangeZoomDirection = (RectangleZoomMode)e.NewValue;
            zpo.UpdateRectangleZoomModeFromObsoleteRectangleZoomDirection(rangeZoomDirection, zpo.IsZoomingAroundOrigin());
            zpo.SetCurrentValue(ZoomPanOptions.RectangleZoomModeProperty, zpo.m_rectangleZoomMode);
        }
        static void RectangleZoomModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanOptions zpo = (ZoomPanOptions)d;
            zpo.m_rectangleZoomMode = (RectangleZoomMode)e.NewValue;
            zpo.CheckAspectRatioAndZoomModeForConflicts();
        }
        static void AltEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bAltEnabled = (bool)e.NewValue;
        }
        static void ShiftEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bShiftEnabled = (bool)e.NewValue;
        }
        static void CtrlEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bCtrlEnabled = (bool)e.NewValue;
        }
        static void IgnoreZerosInLogFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bIgnoreZerosInLogFit = (bool)e.NewValue;
        }
        static void MultiTouchZoomEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bMultiTouchZoomEnabled = (bool)e.NewValue;
        }
        static void MultiTouchPanEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bMultiTouchPanEnabled = (bool)e.NewValue;
        }
        static void MultiTouchSensitivityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_dMultiTouchSensitivity = (double)e.NewValue;
        }
        static void MultiTouchZoomDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_multiTouchZoomDirection = (MultiTouchZoomDirection)e.NewValue;
        }
        static void RectangleZoomUnitsLinkYAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bRectangleZoomUnitsLinkYAxes = (bool)e.NewValue;
        }
        static void ViewFitYMarginPixelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            int marginPixels = (int)e.NewValue;
            ZoomPanOptions zpo = (ZoomPanOptions)d;
            zpo.m_iViewFitYMarginPixels = marginPixels;
        }
        static void RectangleZoomLimitInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_bRectangleZoomLimitInsideGraph = (bool)e.NewValue;
        }

        static void PanDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_panDirection = (PanDirection)e.NewValue;
        }
        static void RightToLeftZoomActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_rightToLeftZoomAction = (RightToLeftZoomActionXY)e.NewValue;
        }
        static void AxisMouseWheelActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)d).m_mouseWheelAction = (AxisWheelAction)e.NewValue;
        }

        [Description("Gets or sets auto Y fit options. This is a dependency property.")]
        public AutoYFit AutoYFit
        {
            get
            {
                return (AutoYFit)GetValue(AutoYFitProperty);
            }
            set
            {
                SetValue(AutoYFitProperty, value);
            }
        }

        [Description("Gets or sets aspect ratio options. This is a dependency property.")]
        public AspectRatioOptions AspectRatioOptions
        {
            get
            {
                return (AspectRatioOptions)GetValue(AspectRatioOptionsProperty);
            }
            set
            {
                SetValue(AspectRatioOptionsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets user interactive device wheel zooming.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device wheel zooming. This is a dependency property.")]
        public WheelZooming WheelZooming
        {
            get { return (WheelZooming)GetValue(WheelZoomingProperty); }
            set { SetValue(WheelZoomingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the rectangle zoom mode.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets rectangle zoom mode. This is a dependency property.")]
        public RectangleZoomMode RectangleZoomMode
        {
            get { return (RectangleZoomMode)GetValue(RectangleZoomModeProperty); }
            set { SetValue(RectangleZoomModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets if link zooming if is possible based on Units texts
        /// This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets link zooming if possible based on Units texts. This is a dependency property.")]
        public bool RectangleZoomUnitsLinkYAxes
        {
            get { return (bool)GetValue(RectangleZoomUnitsLinkYAxesProperty); }
            set { SetValue(RectangleZoomUnitsLinkYAxesProperty, value); }
        }

        /// <summary>
        /// Gets or sets if alt-key is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if alt-key is enabled. This is a dependency property.")]
        public bool AltEnabled
        {
            get { return (bool)GetValue(AltEnabledProperty); }
            set { SetValue(AltEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if shift-key is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if shift-key is enabled. This is a dependency property.")]
        public bool ShiftEnabled
        {
            get { return (bool)GetValue(ShiftEnabledProperty); }
            set { SetValue(ShiftEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if Ctrl-key is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Ctrl-key is enabled. This is a dependency property.")]
        public bool CtrlEnabled
        {
            get { return (bool)GetValue(CtrlEnabledProperty); }
            set { SetValue(CtrlEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if zero Y values are ignored in auto-fitting, when using logarithmic Y axis.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if ignore zero Y values in auto-fitting, when using logarithmic Y axis. This is a dependency property.")]
        public bool IgnoreZerosInLogFit
        {
            get { return (bool)GetValue(IgnoreZerosInLogFitProperty); }
            set { SetValue(IgnoreZerosInLogFitProperty, value); }
        }

        /// <summary>
        /// Gets or sets if multitouch zooming is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enable multitouch zooming. This is a dependency property.")]
        public bool MultiTouchZoomEnabled
        {
            get { return (bool)GetValue(MultiTouchZoomEnabledProperty); }
            set { SetValue(MultiTouchZoomEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if multitouch panning is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enable multitouch panning. This is a dependency property.")]
        public bool MultiTouchPanEnabled
        {
            get { return (bool)GetValue(MultiTouchPanEnabledProperty); }
            set { SetValue(MultiTouchPanEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets touch sensitivity.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets touch sensitivity. This is a dependency property.")]
        public double MultiTouchSensitivity
        {
            get { return (double)GetValue(MultiTouchSensitivityProperty); }
            set { SetValue(MultiTouchSensitivityProperty, value); }
        }

        /// <summary>
        /// Gets or sets multitouch zoom direction.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets multitouch zoom direction. This is a dependency property.")]
        public MultiTouchZoomDirection MultiTouchZoomDirection
        {
            get { return (MultiTouchZoomDirection)GetValue(MultiTouchZoomDirectionProperty); }
            set { SetValue(MultiTouchZoomDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets view fitting total margin in pixels, gap left into top and bottom of Y axes.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets view fitting margin in pixels, gap left into top and bottom of Y axes. This is a dependency property.")]
        public int ViewFitYMarginPixels
        {
            get { return (int)GetValue(ViewFitYMarginPixelsProperty); }
            set { SetValue(ViewFitYMarginPixelsProperty, value); }
        }

        /// <summary>
        /// Gets or sets, if limit rectangle zoom inside graph.
        /// This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets, if limit rectangle zoom inside graph. This is a dependency property.")]
        public bool RectangleZoomLimitInsideGraph
        {
            get { return (bool)GetValue(RectangleZoomLimitInsideGraphProperty); }
            set { SetValue(RectangleZoomLimitInsideGraphProperty, value); }
        }

        /// <summary>
        /// Gets or sets pan direction.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets pan direction. This is a dependency property.")]
        public PanDirection PanDirection
        {
            get { return (PanDirection)GetValue(PanDirectionProperty); }
            set { SetValue(PanDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets right-to-left zoom action.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets right-to-left zoom action. This is a dependency property.")]
        public RightToLeftZoomActionXY RightToLeftZoomAction
        {
            get { return (RightToLeftZoomActionXY)GetValue(RightToLeftZoomActionProperty); }
            set { SetValue(RightToLeftZoomActionProperty, value); }
        }

        /// <summary>
        /// Gets or sets user interactive device wheel action on axis.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device wheel action on axis. This is a dependency property.")]
        public AxisWheelAction AxisWheelAction
        {
            get { return (AxisWheelAction)GetValue(AxisWheelActionProperty); }
            set { SetValue(AxisWheelActionProperty, value); }
        }

    }

}
