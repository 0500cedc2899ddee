using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// Event arguments to be used when series title hovering event fires.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        public PieSlice Series;
    }

    /// <summary>
    /// LegendBox shows the slice names.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : LegendBox3DBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxPie3D()
        {
            // Both constructors run the same defaults, so a legend box made with or without an
            // owner starts visible, in a vertical column at the right centre.
            Init();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public LegendBoxPie3D(IChartNode owner) : base(owner)
        {
            Init();
        }

        private void Init()
		{
            this.m_bVisible = true;
            this.m_layout = LegendBoxLayout.VerticalColumnSpan;
            this.m_position = LegendBoxPosition.RightCenter;
        }
	    
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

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
        /// Raises the "on" event when overOn is true, otherwise the "off" event; with no handler
        /// attached, nothing is built or raised.
        /// </summary>
        internal void OnSeriesTitleMouseMove(bool overOn, PieSlice pieSlice)
        {
            if (overOn)
            {
                if (SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();
                    // Handlers receive the slice itself, not a copy of its title, so they can read
                    // or change its properties.
                    args.Series = pieSlice;
                    this.SeriesTitleMouseMoveOverOn(this, args);
                }
            }
            else
            {
                if (SeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();
                    args.Series = pieSlice;
                    this.SeriesTitleMouseMoveOverOff(this, args);
                }
            }
        }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string keeps designer and property grid captions blank instead of showing
            // the type name.
            return "";
        }
    }
}
