namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using ElvaRo.WinForms.Charting.Axes;

    /// <summary>
    /// Represents a XY (two dimensional) view.
    /// </summary>
    public partial class ViewXY : View2D
    {

        /// <summary>
        /// Zooming is about to start.
        /// </summary>
        [Category("Chart")]
        [Description("Zooming is about to start.")]
        public event BeforeZoomingEventHandler BeforeZooming;

        /// <summary>
        /// Panning is about to start.
        /// </summary>
        [Category("Chart")]
        [Description("Panning is about to start.")]
        public event BeforePanningEventHandler BeforePanning;

        /// <summary>
        /// Zooming has ended.
        /// </summary>
        [Category("Chart")]
        [Description("Zooming has ended.")]
        public event ZoomedEventHandler Zoomed;

        /// <summary>
        /// Panning has ended.
        /// </summary>
        [Category("Chart")]
        [Description("Panning has ended.")]
        public event PannedEventHandler Panned;
        /// <summary>
        /// Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with 
        /// applied gap to graph area.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the y-axis gap is reduced to zero, " 
            + "if y-axes do not fit with applied gap to graph area.")]
        public event YAxisGapChangedEventHandler YAxisGapChanged;

        /// <summary>
        /// Creates a default set of x-axes holding a single x-axis.
        /// </summary>
        /// <returns>The default axis collection.</returns>
        public static AxisXList CreateDefaultXAxes()
        {
            return new AxisXList { new AxisX() };
        }

        /// <summary>
        /// Creates a default set of y-axes holding a single y-axis.
        /// </summary>
        /// <returns>The default axis collection.</returns>
        public static AxisYList CreateDefaultYAxes()
        {
            return new AxisYList { new AxisY() };
        }

        /// <summary>
        /// Creates a default collection of legend boxes holding a single legend box.
        /// </summary>
        /// <returns>The default legend box collection.</returns>
        public static LegendBoxXYList CreateDefaultLegendBoxes()
        {
            return new LegendBoxXYList { new LegendBoxXY() };
        }

        internal override void PrepareInternals()
        {
            if (null != m_dataCursor)
            {
                // The previous cursor is disposed before it is replaced so that its resources are
                // released rather than leaked.
                m_dataCursor.Dispose();
            }
            m_dataCursor = new Charting.DataCursor.DataCursorXY(this);
        }

        internal void SetDataCursorInternal(Charting.DataCursor.DataCursorXY dataCursor)
        {
            // The current cursor is not disposed when the same instance is passed in again,
            // because it is about to be kept. Passing null disposes the old cursor and leaves the
            // view without one.
            if ((null != m_dataCursor) && (m_dataCursor != dataCursor))
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = dataCursor;
            if (null != m_dataCursor)
            {
                // Binds the cursor's content to this view. This is skipped when the new cursor is
                // null.
                m_dataCursor.ChangeParentChartNode(this);
            }
        }

        internal override Charting.DataCursor.DataCursor FetchAssociatedDataCursor()
        {
            return m_dataCursor;
        }
    }
}
