/*
 * Holds chart-wide option flags as a node in the chart tree. Nine public properties are WPF
 * dependency properties. Each one's change callback copies the new value into an internal m_
 * field, so chart code can read that field directly instead of calling GetValue. Most callbacks
 * then report the change through ChildPropertyChanged, and some first update chart state:
 * ShowHints refreshes the hint text, and AllowUserInteraction clears the XY map's hovered item.
 * FallbackWpfImagePresentation is a plain property that can push its value into a debug-capable
 * renderer. Freezable cloning builds a blank instance and then copies one mirror field by hand.
 */
using System;
using System.Windows;
using System.ComponentModel;
#pragma warning disable CS1591


namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Each internal m_ field below starts at the same value as its property's metadata default, so
    /// the mirror and the dependency property agree before any callback has run.
    /// </summary>
    [Serializable]
    public class ChartOptions : ChartNode
    {
        [NonSerialized]
        private const HintsVisible DefaultShowHints = HintsVisible.Always;
        #region Constructors
        /// <summary>
        /// The owner is passed to the base node. A null owner gives a detached options node.
        /// </summary>
        public ChartOptions(IChartNode owner):base(owner)
        {
        }
        /// <summary>
        /// Parameterless form with no owner. CreateInstanceCore uses it when WPF clones this
        /// Freezable.
        /// </summary>
        public ChartOptions():this(null)
        {
        }
        #endregion


        #region Methods
        public override string ToString()
        {
            // Returns an empty string, so any display that falls back to ToString shows nothing
            // for this node.
            return "";
        }
        /// <summary>
        /// Adds nothing to disposal. Cleanup is left entirely to the base node.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion


        #region Properties

        /// <summary>
        /// Backing store for FallbackWpfImagePresentation. Because it is not a dependency property,
        /// cloning and WPF property storage do not carry it.
        /// </summary>
        internal bool m_bFallbackWpfImagePresentation = false;
        /// <summary>
        /// EditorBrowsableState.Never hides the property from IntelliSense, but it can still be set
        /// from code.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public bool FallbackWpfImagePresentation
        {
            get
            {
                return this.m_bFallbackWpfImagePresentation;
            }
            set
            {
                this.m_bFallbackWpfImagePresentation = value;
                // This is a plain field rather than a dependency property, so it cannot be bound
                // or styled. Changing it is pushed into the renderer only when one exists and is a
                // debug-capable engine (IDebugRE); other renderer types only keep the flag.
                if (this.m_chart != null && this.m_chart.m_rd != null)
                {
                    if (this.m_chart.m_rd is global::ElvaRo.RenderingDefinitions.IDebugRE)
                    {
                        // When fallback is switched off, CreateRenderImage runs before UseD3DImage is
                        // set to true, so that call runs while the renderer still has it false.
                        if (!this.m_bFallbackWpfImagePresentation) this.m_chart.CreateRenderImage();
                        (this.m_chart.m_rd as global::ElvaRo.RenderingDefinitions.IDebugRE).UseD3DImage = !this.m_bFallbackWpfImagePresentation;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of WheelRequiresFocusProperty, kept current by OnWheelRequiresFocusChanged.
        /// ClonePrivates also copies it.
        /// </summary>
        internal bool m_bWheelRequiresFocus = false;
        /// <summary>
        /// WPF calls this after the effective value changes. It only updates the mirror field and
        /// raises no change notification.
        /// </summary>
        private static void OnWheelRequiresFocusChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            (d as ChartOptions).m_bWheelRequiresFocus =
                (bool)e.NewValue;
        }
        /// <summary>
        /// The property name comes from a call, not a literal. WPF throws if the same name is
        /// registered twice for one owner type, so each registration here needs a distinct result.
        /// </summary>
        public static readonly DependencyProperty WheelRequiresFocusProperty = DependencyProperty.Register(global::jjkxj.mudtt(19922), typeof(bool), typeof(ChartOptions),
    new PropertyMetadata(false, new PropertyChangedCallback(OnWheelRequiresFocusChanged)));
        [Category("Chart")]
        [DefaultValue(false)]
        public bool WheelRequiresFocus
        {
            get
            {
                return (bool)GetValue(WheelRequiresFocusProperty);
            }
            set
            {
                SetValue(WheelRequiresFocusProperty, value);
            }
        }

        /// <summary>
        /// Mirror of AllowInternalCursorChangeProperty. It starts true to match the metadata
        /// default.
        /// </summary>
        internal bool m_bAllowInternalMouseCursorChange = true;
        private static void OnAllowInternalCursorChangeChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            // Returns early when the old and new values compare as equal objects, leaving the
            // mirror untouched.
            if (e.NewValue == e.OldValue) return;
            ((ChartOptions)d).m_bAllowInternalMouseCursorChange =
                (bool)e.NewValue;
        }
        public static readonly DependencyProperty AllowInternalCursorChangeProperty = DependencyProperty.Register(global::jjkxj.mudtt(19634), typeof(bool), typeof(ChartOptions),
    new PropertyMetadata(true, new PropertyChangedCallback(OnAllowInternalCursorChangeChanged)));
        [Category("Chart")]
        [DefaultValue(true)]
        [Description("Allow internal cursor change.")]
        public bool AllowInternalCursorChange
        {
            get
            {
                return (bool)GetValue(AllowInternalCursorChangeProperty);
            }
            set
            {
                SetValue(AllowInternalCursorChangeProperty, value);
            }
        }

        /// <summary>
        /// Mirror of ShowDebugDataProperty.
        /// </summary>
        internal bool m_bShowDebugData = false;
        private static void OnShowDebugDataChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            // Uses an `as` cast, so this callback assumes it is only registered for ChartOptions.
            ChartOptions options = d as ChartOptions;
            options.m_bShowDebugData = (bool)e.NewValue;
            // This reports the change through angla with the options as both arguments and code
            // 0u. The same call follows the hints, interaction, event-timing and message-level
            // changes.
            options.ChildPropertyChanged(options, options, 0u, null);
        }
        public static readonly DependencyProperty ShowDebugDataProperty = DependencyProperty.Register(global::jjkxj.mudtt(19612), typeof(bool), typeof(ChartOptions),
    new PropertyMetadata(false, new PropertyChangedCallback(OnShowDebugDataChanged)));
        [Category("Chart")]
        [DefaultValue(false)]
        [Description("Controls showing debugging information on chart.")]
        public bool ShowDebugData
        {
            get
            {
                return (bool)GetValue(ShowDebugDataProperty);
            }
            set
            {
                SetValue(ShowDebugDataProperty, value);
            }
        }

        /// <summary>
        /// Mirror of ShowHintsProperty. It starts at HintsVisible.Always, the same as the metadata
        /// default.
        /// </summary>
        internal HintsVisible m_ShowHints = HintsVisible.Always;
        private static void OnShowHintsChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            // The mirror is written first, so UpdateHintText sees the new HintsVisible value when
            // it runs.
            ChartOptions options = (ChartOptions)d;
            options.m_ShowHints = (HintsVisible)e.NewValue;
            // Hint text is refreshed only when the node belongs to a chart. A detached options
            // node just stores the value.
            if (((IChartNodeInt)options).Chart != null) ((IChartNodeInt)options).Chart.UpdateHintText();
            options.ChildPropertyChanged(options, options, 0u, null);
        }
        public static readonly DependencyProperty ShowHintsProperty = DependencyProperty.Register(global::jjkxj.mudtt(19690), typeof(HintsVisible), typeof(ChartOptions),
    new PropertyMetadata(HintsVisible.Always, new PropertyChangedCallback(OnShowHintsChanged)));
        [Category("Chart")]
        [DefaultValue(HintsVisible.Always)]
        [Description("Selects when to show hints about the use of some critical properties.")]
        public HintsVisible ShowHints
        {
            get
            {
                return (HintsVisible)GetValue(ShowHintsProperty);
            }
            set
            {
                SetValue(ShowHintsProperty, value);
            }
        }

        /// <summary>
        /// Mirror of ThrowChartExceptionsProperty under a different name. It defaults to false, the
        /// same as the metadata.
        /// </summary>
        internal bool m_bThrowOnError;
        internal static void OnThrowChartExceptionsChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            if (e.NewValue == e.OldValue) return;
            ((ChartOptions)d).m_bThrowOnError =
                (bool)e.NewValue;
        }
        public static readonly DependencyProperty ThrowChartExceptionsProperty = DependencyProperty.Register(global::jjkxj.mudtt(19684), typeof(bool), typeof(ChartOptions),
    new PropertyMetadata(false, new PropertyChangedCallback(OnThrowChartExceptionsChanged)));
        [Category("Chart")]
        [Description("Throw/don't throw chart exceptions.")]
        [DefaultValue(false)]
        public bool ThrowChartExceptions
        {
            get
            {
                return (bool)GetValue(ThrowChartExceptionsProperty);
            }
            set
            {
                SetValue(ThrowChartExceptionsProperty, value);
            }
        }


        /// <summary>
        /// Mirror of AllowUserInteractionProperty. OnAllowUserInteractionChanged also compares
        /// against this field to skip repeated values.
        /// </summary>
        internal bool m_bAllowUserInteractionWithInteractionDevice = true;
        /// <summary>
        /// Has no matching dependency property or callback here. It stays false unless it is set
        /// elsewhere.
        /// </summary>
        internal bool m_bCaptureMouse;
        /// <summary>
        /// Mirror of AllowDPIChangeInduceWindowResizeProperty.
        /// </summary>
        internal bool m_bAllowDPIChangeInduceWindowResize;
        internal static void OnAllowDPIChangeInduceWindowResizeChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            if (e.NewValue == e.OldValue) return;
            ((ChartOptions)d).m_bAllowDPIChangeInduceWindowResize =
                (bool)e.NewValue;
        }
        public static readonly DependencyProperty AllowDPIChangeInduceWindowResizeProperty = DependencyProperty.Register(global::jjkxj.mudtt(20259), typeof(bool), typeof(ChartOptions),
    new PropertyMetadata(false, new PropertyChangedCallback(OnAllowDPIChangeInduceWindowResizeChanged)));
        [Category("Chart")]
        [Description("Allow/don't allow LightningChart automatic resize")]
        [DefaultValue(false)]
        public bool AllowDPIChangeInduceWindowResize
        {
            get
            {
                return (bool)GetValue(AllowDPIChangeInduceWindowResizeProperty);
            }
            set
            {
                SetValue(AllowDPIChangeInduceWindowResizeProperty, value);
            }
        }

        /// <summary>
        /// Mirror of RaiseEventsAfterDrawProperty.
        /// </summary>
        internal bool m_bRaiseEventsAfterDraw = false;
        internal static void OnAllowUserInteractionChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            if (e.NewValue == e.OldValue) return;
            ChartOptions options = (ChartOptions)d;
            bool b = (bool)e.NewValue;
            // A second guard that compares the mirror field. If the mirror already holds the new
            // value, the method returns without clearing anything or raising ChildPropertyChanged.
            if (options.m_bAllowUserInteractionWithInteractionDevice == b) return;
            options.m_bAllowUserInteractionWithInteractionDevice = b;
            // Only turning interaction off has a side effect. For example, going from true to
            // false clears the XY view map's mouse-over item, so no item stays recorded as
            // hovered. Going from false to true only updates the mirror and notifies.
            if (!b)
            {
                // Every link from chart to view to map can be null, for example on a detached node
                // or a chart without an XY view. Each one is checked before the assignment.
                if (options.m_chart != null)
                {
                    if (options.m_chart.m_viewXY != null)
                    {
                        if (options.m_chart.m_viewXY.m_map != null)
                            options.m_chart.m_viewXY.m_map.m_mouseOverItem = null;
                    }
                }
            }
            options.ChildPropertyChanged(options, options, 0u, null);
        }
        public static readonly DependencyProperty AllowUserInteractionProperty = DependencyProperty.Register(global::jjkxj.mudtt(19657), typeof(bool), typeof(ChartOptions),
    new PropertyMetadata(true, new PropertyChangedCallback(OnAllowUserInteractionChanged)));
        /// <summary>
        /// Unlike the other dependency properties here, this one has no DefaultValue attribute,
        /// although its metadata default is true.
        /// </summary>
        [Category("Chart")]
        [Description("Allow user interaction")]
        public bool AllowUserInteraction
        {
            get
            {
                return (bool)GetValue(AllowUserInteractionProperty);
            }
            set
            {
                SetValue(AllowUserInteractionProperty, value);
            }
        }

        private static void OnRaiseEventsAfterDrawChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            if (e.NewValue == e.OldValue) return;
            ChartOptions options = (ChartOptions)d;
            bool b = (bool)e.NewValue;
            // The mirror is written before the notification, so handlers reached through
            // ChildPropertyChanged read the new flag.
            options.m_bRaiseEventsAfterDraw = b;
            options.ChildPropertyChanged(options, options, 0u, null);
        }
        public static readonly DependencyProperty RaiseEventsAfterDrawProperty = DependencyProperty.Register(global::jjkxj.mudtt(19678), typeof(bool), typeof(ChartOptions),
    new PropertyMetadata(false, new PropertyChangedCallback(OnRaiseEventsAfterDrawChanged)));
        [Category("Chart")]
        [DefaultValue(false)]
        [Description("Defines if raising certain events is delayed until end of the frame.")]
        public bool RaiseEventsAfterDraw
        {
            get
            {
                return (bool)GetValue(RaiseEventsAfterDrawProperty);
            }
            set
            {
                // Unlike the other setters, this uses SetCurrentValue. It changes the effective
                // value but keeps any existing binding or local-value source, whereas SetValue
                // would replace that source.
                SetCurrentValue(RaiseEventsAfterDrawProperty, value);
            }
        }

        /// <summary>
        /// Mirror of ChartMessageMinimumLevelProperty. It starts at Warning, the same as the
        /// metadata default.
        /// </summary>
        internal MessageSeverity m_eChartMessageMinimumLevel = MessageSeverity.Warning;
        private static void OnChartMessageMinimumLevelChanged(global::System.Windows.DependencyObject d, 
        DependencyPropertyChangedEventArgs e) 
        {
            if (e.NewValue == e.OldValue) return;
            ChartOptions options = (ChartOptions)d;
            // The callback stores the new level and reports the change, and does nothing else with
            // it.
            MessageSeverity eCML = (MessageSeverity)e.NewValue;
            options.m_eChartMessageMinimumLevel = eCML;
            options.ChildPropertyChanged(options, options, 0u, null);
        }
        public static readonly DependencyProperty ChartMessageMinimumLevelProperty = DependencyProperty.Register(global::jjkxj.mudtt(20228), typeof(MessageSeverity), typeof(ChartOptions),
    new PropertyMetadata(MessageSeverity.Warning, new PropertyChangedCallback(OnChartMessageMinimumLevelChanged)));
        [Category("Chart")]
        [Description("Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user.")]
        [DefaultValue(MessageSeverity.Warning)]
        public MessageSeverity ChartMessageMinimumLevel
        {
            get
            {
                return (MessageSeverity)GetValue(ChartMessageMinimumLevelProperty);
            }
            set
            {
                SetValue(ChartMessageMinimumLevelProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Copies only m_bWheelRequiresFocus from the source before base cloning. Of all the
        /// mirrors, only this one has a callback that raises no ChildPropertyChanged.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            ChartOptions options = sourceFreezable as ChartOptions;
            this.m_bWheelRequiresFocus = options.m_bWheelRequiresFocus;
            base.ClonePrivates(sourceFreezable);
        }

        /// <summary>
        /// WPF calls this to get an empty instance when it clones. It uses the ownerless
        /// constructor, so the copy starts detached from any chart.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ChartOptions();
        }
    }
}
