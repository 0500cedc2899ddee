using System;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart generic options that might change chart properties,
    /// supporting data, interaction and drawing.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ChartOptions : ChartNode
    {
        /// <summary>
        /// The [NonSerialized] attribute has no effect on a const, and cm_ShowHints is not read in
        /// this class.
        /// </summary>
        [NonSerialized]
        const HintsVisible cm_ShowHints = HintsVisible.Always;

        /// <summary>
        /// Fields are internal so the chart can read the options directly without going through the
        /// properties.
        /// </summary>
        internal bool m_bAllowInternalMouseCursorChange = true;
        internal bool m_bWheelRequiresFocus;

        internal bool m_bShowDebugData;
        internal HintsVisible m_ShowHints = HintsVisible.Always;
        internal bool m_bAllowUserInteractionWithInteractionDevice = true;

        internal bool m_bThrowOnError;
        internal MessageSeverity m_eChartMessageMinimumLevel = MessageSeverity.Warning;

        internal bool m_bAllowDPIChangeInduceWindowResize;
        internal bool m_bRaiseEventsAfterDraw;
        /// <summary>
        /// Constructor
        /// </summary>
        public ChartOptions(IChartNode owner) : base(owner) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartOptions() : this(null) { }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string keeps the property grid from showing a type name for this expandable
            // object.
            return string.Empty;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Defines if the chart reacts to wheel events without focus.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(false)]
        [Description("Defines if the chart reacts to wheel events without focus.")]
        public bool WheelRequiresFocus
        {
            get { return m_bWheelRequiresFocus; }
            set
            {
                m_bWheelRequiresFocus = value;
            }
        }

        /// <summary>
        /// Allow internal cursor change.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(true)]
        [Description("Allow internal cursor change.")]
        public bool AllowInternalCursorChange
        {
            get { return m_bAllowInternalMouseCursorChange; }
            set
            {
                m_bAllowInternalMouseCursorChange = value;
            }
        }

        /// <summary>
        /// Controls showing debugging information on chart.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(false)]
        [Description("Controls showing debugging information on chart.")]
        public bool ShowDebugData
        {
            get { return m_bShowDebugData; }
            set
            {
                m_bShowDebugData = value;
                // Notifies the parent chain so the chart can react to the change; setters without
                // this call only store the value.
                ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Selects when to show hints about the use of some critical properties.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(HintsVisible.Always)]
        [Description("Selects when to show hints about the use of some critical properties.")]
        public HintsVisible ShowHints
        {
            get { return m_ShowHints; }
            set
            {
                m_ShowHints = value;
                // Hints are refreshed at once only when a chart is attached.
                if (m_Chart != null) m_Chart.UpdateHintAndStatisticsCollection();
                ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Behavior of the exceptions (in favor of the floating messages) being thrown when a messages with MessageSeverity level at least Warning are delivered
        /// </summary>
        [Category("Chart")]
        [Description("Throw chart exceptions on all ChartMessage events with a MessageSeverity above Warning.")]
        [DefaultValue(false)]
        public bool ThrowChartExceptions
        {
            get { return m_bThrowOnError; }
            set
            {
                m_bThrowOnError = value;
            }
        }

        /// <summary>
        /// Allow user interaction
        /// </summary>
        [Category("Chart")]
        [Description("Allow user interaction")]
        public bool AllowUserInteraction
        {
            get { return m_bAllowUserInteractionWithInteractionDevice; }
            set
            {
                m_bAllowUserInteractionWithInteractionDevice = value;
                // Turning interaction off also releases the XY view's current mouse-move device,
                // if there is one.
                if (!m_bAllowUserInteractionWithInteractionDevice && m_Chart != null && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_map != null)
                    m_Chart.m_viewXY.m_map.nvkjn = null;
                ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Defines if raising certain events is delayed until end of the frame.
        /// </summary>
        [Category("Chart")]
        [Description("Defines if raising certain events is delayed until end of the frame.")]
        [DefaultValue(false)]
        public bool RaiseEventsAfterDraw
        {

            // Unlike most properties here, this one raises a change notification when set.
            get { return m_bRaiseEventsAfterDraw; }
            set
            {
                m_bRaiseEventsAfterDraw = value;
                ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Enable LightningChart resizing / repositioning
        /// </summary>
        [Category("Chart")]
        [Description("Enable LightningChart resizing / repositioning")]
        [DefaultValue(false)]
        public bool AllowDPIChangeInduceWindowResize
        {
            get { return m_bAllowDPIChangeInduceWindowResize; }
            // Only stores the value; there is no change notification.
            set { m_bAllowDPIChangeInduceWindowResize = value; }
        }

        /// <summary>
        /// Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user.
        /// </summary>
        [Category("Chart")]
        [Description("Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user.")]
        [DefaultValue(MessageSeverity.Warning)]
        public MessageSeverity ChartMessageMinimumLevel
        {
            get { return m_eChartMessageMinimumLevel; }
            // Only stores the value. It defaults to Warning, so messages below Warning are not
            // sent by default.
            set { m_eChartMessageMinimumLevel = value; }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ChartOptions();
        }
    }
}
