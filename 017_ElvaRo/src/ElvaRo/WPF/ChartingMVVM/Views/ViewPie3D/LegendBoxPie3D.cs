using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// LegendBox shows the slice names.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : LegendBox3DBase
    {
        /// <summary>
        /// Occurs when the mouse pointer moves in over the series title.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves in over the series title.")]
        [field: NonSerialized]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

        /// <summary>
        /// Occurs when the mouse pointer moves out over the series title.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
        [field: NonSerialized]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxPie3D()
            : base()
        {
            // Both constructors share this setup so a legend box starts visible, in a vertical
            // column span at the right center, whichever owner path is used.
            this.commonInit();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxPie3D(IChartNode owner)
            : base(owner)
        {
            this.commonInit();
        }

        private void commonInit()
        {
            // The backing fields are set first and then pushed into the dependency properties, so
            // both hold the same values from the start.
            m_bVisible = true;
            m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_position = LegendBoxPosition.RightCenter;

            // SetCurrentValue changes the effective value without replacing any binding or local
            // value, so styles and bindings set later still take effect.
            this.SetCurrentValue(LegendBoxBase.VisibleProperty, m_bVisible);
            this.SetCurrentValue(LegendBoxBase.LayoutProperty, m_layout);
            this.SetCurrentValue(LegendBox3DBase.PositionProperty, m_position);
        }

        /// <summary>
        /// Raises On when the pointer enters a slice title and Off when it leaves; series is passed
        /// through unchanged, so handlers must allow whatever the caller gives, including null.
        /// </summary>
        internal void FireMouseMoveOverSeriesTitle(bool overTitle, PieSlice series)
        {
            if (overTitle)
            {
                // With no subscriber no event args object is allocated and nothing is raised.
                if (SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs arg = new SeriesTitleDeviceMovedEventArgs();
                    arg.Series = series;
                    SeriesTitleMouseMoveOverOn(this, arg);
                }
            }
            else
            {
                // The Off event is only raised when overTitle is false and a handler is attached.
                if (SeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleDeviceMovedEventArgs arg = new SeriesTitleDeviceMovedEventArgs();
                    arg.Series = series;
                    SeriesTitleMouseMoveOverOff(this, arg);
                }
            }
        }

        /// <summary>
        /// Gets string representation of this object.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
