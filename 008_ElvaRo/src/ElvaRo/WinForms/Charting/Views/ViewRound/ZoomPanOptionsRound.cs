using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesXY;
using View2D = ElvaRo.WinForms.Charting.Views.View2D;
using System.Windows.Forms;
using LightningChart = ElvaRo.WinForms.Charting.LightningChart;
using ElvaRo.RenderingDefinitions;
using Color = System.Drawing.Color;
using GraphicsPath = System.Drawing.Drawing2D.GraphicsPath;
using Image = System.Drawing.Image;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
    /// <summary>
    /// Zoom, pan options for Smith and Polar views.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [Description("Zoom, pan options for Smith -and Polar views")]
    public class ZoomPanOptionsRound : ZoomPanOptionsBase
    {
        /// <summary>
        /// Default zoom padding is 30 on every side; deserialization starts from this same value.
        /// </summary>
        internal Padding m_ppZoomPadding = new Padding(30);
        internal bool m_mouseWheelZooming = true;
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
        [Description("Constructor.")]
        public ZoomPanOptionsRound(ViewRoundBase owner) : base(owner)
        {
        }

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool ChangeParentChartNode(IChartNodeInt node)
        {
            return base.ChangeParentChartNode(node);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        [OnDeserializing]
        private void ViewFirstTime(System.Runtime.Serialization.StreamingContext sc)
        {
            // Runs before the saved fields are read, so a saved ZoomPadding replaces this default
            // of 30 on every side.
            m_ppZoomPadding = new Padding(30);
        }

        /// <summary>
        /// Padding affecting zooming operations. The space left between the zoom area and the margins.
        /// </summary>
        [Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
        public Padding ZoomPadding
        {
            get
            {
                return m_ppZoomPadding;
            }
            set
            {
                m_ppZoomPadding = value;

                // Only a ViewBase owner recomputes its dimensions here, so the zoom area picks up
                // the new padding at once; any other owner only gets the change notification.
                if (m_Parent is ViewBase)
                {
                    (m_Parent as ViewBase).UpdateMarginEffects();
                }
                // Notification is sent even when the owner is not a ViewBase, so listeners always
                // see the padding change.
                this.ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Device wheel zooming is allowed or not.
        /// </summary>
        [Description("Device wheel zooming is allowed or not.")]
        public bool WheelZooming
        {
            get
            {
                return m_mouseWheelZooming;
            }
            // Unlike ZoomPadding, this setter raises no change notification and causes no layout
            // update.
            set
            {
                m_mouseWheelZooming = value;
            }
        }

        /// <summary>
        /// Right-to-left zoom action.
        /// </summary>
        [Description("Right-to-left zoom action.")]
        public RightToLeftZoomActionRound RightToLeftZoomAction
        {
            get
            {
                return m_rightToLeftZoomAction;
            }
            set
            {
                m_rightToLeftZoomAction = value;
            }
        }

        /// <summary>
        /// Zooms around zooming rectangle center point.
        /// </summary>
        [Description("Zooms around zooming rectangle center point.")]
        public bool RectangleZoomAboutOrigin
        {
            get
            {
                return m_bRectangleZoomAboutOrigin;
            }
            // Backing field is declared in the base class; this setter neither notifies nor
            // relayouts.
            set
            {
                m_bRectangleZoomAboutOrigin = value;
            }
        }
    }
}
