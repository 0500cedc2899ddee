namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
    using ElvaRo.WinForms.Charting.Views.ViewXY;
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Forms;

    /// <summary>
    /// ZoomPanOptionsRound controls the behaviour of LightningChart.View when user views charts by zooming and panning.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Zoom, pan options for Smith -and Polar views")]
    public class ZoomPanOptionsRound : ZoomPanOptionsBase
    {
        /// <summary>
        /// Padding, defines the space left between the chart.Margins and the corresponding zoom area in a zooming operation.
        /// </summary>
        [NonSerialized]
        internal static Padding defaultZoomPadding = new Padding(30);
        /// <summary>
        /// Padding, defines the space left between the chart.Margins and the corresponding zoom area in a zooming operation.
        /// </summary>
        internal Padding m_ppZoomPadding = defaultZoomPadding;

        /// <summary>
        /// Device wheel zooming allowed or not.
        /// </summary>
        internal bool m_mouseWheelZooming = true;

        /// <summary>
        /// Default action when the user drags a zoom rectangle from right to left.
        /// </summary>
        internal RightToLeftZoomActionRound m_rightToLeftZoomAction = RightToLeftZoomActionRound.ZoomToLabelsArea;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsRound()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        [Description("Constructor.")]
        public ZoomPanOptionsRound(ViewRoundBase owner)
            : base(owner)
        {

        }
        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool ownerChanged(IChartNodeInt _owner)
        {
            bool viewChanged = base.ownerChanged(_owner);
            return viewChanged;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext sc)
        {
            // The static default is reset here because a [NonSerialized] static field is never
            // restored by deserialization, so the instance padding would otherwise pick up
            // whatever another instance left in the shared default. This runs before the saved
            // fields are read, so a saved padding replaces it.
            ZoomPanOptionsRound.defaultZoomPadding = new Padding(30);
            m_ppZoomPadding = ZoomPanOptionsRound.defaultZoomPadding;
        }

        /// <summary>
        /// Padding, defines the space left between the chart.AxisArea.MarginsPixels and the corresponding zoom area in a zooming operation.
        /// </summary>
        [Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
        [DefaultValue(typeof(Padding), "30")]
        public Padding ZoomPadding
        {
            get { return this.m_ppZoomPadding; }
            set
            {
                this.m_ppZoomPadding = value;
                // Only a ViewBase owner is refreshed; with no owner or another owner type the new
                // padding takes effect on the next layout.
                if (this.OWNER is ViewBase)
                {
                    (this.OWNER as ViewBase).Refresh();
                }
                // Raised after the refresh so listeners see the view already laid out with the new
                // padding.
                base.RaiseNodeChanged(this, this, 0u, null);
            }
        }

        /// <summary>
        /// Mouse wheel zooming allowed or not.
        /// </summary>
        [Description("Device wheel zooming is allowed or not.")]
        [DefaultValue(true)]
        public bool WheelZooming
        {
            get { return this.m_mouseWheelZooming; }
            set { this.m_mouseWheelZooming = value; }
        }

        /// <summary>
        /// Specify the right-to-left zoom action
        /// </summary>
        [Description("Right-to-left zoom action.")]
        [DefaultValue(RightToLeftZoomActionRound.ZoomToLabelsArea)]
        public RightToLeftZoomActionRound RightToLeftZoomAction
        {
            get { return this.m_rightToLeftZoomAction; }
            set { this.m_rightToLeftZoomAction = value; }
        }

        /// <summary>
        /// Sets whether zooming should to take place around zooming rectangle center point.
        /// </summary>
        [Description("Zooms around zooming rectangle center point.")]
        [DefaultValue(false)]
        public bool RectangleZoomAboutOrigin {
            // The backing field is declared in ZoomPanOptionsBase.
            get { return this.m_bRectangleZoomAboutOrigin; }
            set { this.m_bRectangleZoomAboutOrigin = value; }
        }
    }
}
