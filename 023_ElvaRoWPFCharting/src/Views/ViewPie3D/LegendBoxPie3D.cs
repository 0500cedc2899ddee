namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using SharpDX;

    /// <summary>
    /// Legend box for pie.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : ElvaRo.WPF.Charting.Views.View3D.LegendBox3DBase
    {
        /// <summary>
        /// Fires when the mouse pointer moves in over the series title.
        /// </summary>
        [field: NonSerialized]
        [Category("Chart"), Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;
        /// <summary>
        /// Fires when the mouse pointer moves out over the series title.
        /// </summary>
        [field: NonSerialized]
        [Category("Chart"), Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LegendBoxPie3D()
        {
            Init();
        }
        /// <summary>
        /// Constructor with specified owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public LegendBoxPie3D(IChartNode owner) : base(owner)
        {
            Init();
        }
        /// <summary>
        /// Both constructors share this setup, so a new legend box always starts visible, laid out
        /// as a vertical column span at the right centre.
        /// </summary>
        private void Init()
        {
            m_bVisible = true;
            m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_position = LegendBoxPosition.RightCenter;
        }

        /// <summary>
        /// Raises the On event when isOver is true and the Off event otherwise. Each call builds
        /// its own args carrying the slice. If no handler is attached for that direction, nothing
        /// is built or raised. Handler lists are not serialized, so a deserialized legend box
        /// raises nothing until handlers are attached again.
        /// </summary>
        internal void OnSeriesTitleMouseOver( bool isOver, PieSlice slice)
        {
            if( isOver)
            {                
                if (SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs ea = new SeriesTitleDeviceMovedEventArgs();
                    ea.Series = slice;
                    SeriesTitleMouseMoveOverOn(this, ea);
                }
            }
            else if (SeriesTitleMouseMoveOverOff != null)
            {
                SeriesTitleDeviceMovedEventArgs ea = new SeriesTitleDeviceMovedEventArgs();
                ea.Series = slice;
                SeriesTitleMouseMoveOverOff(this, ea);
            }
        }
        /// <summary>
        /// Converts this object to string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
    }

    /// <summary>
    /// Series title moved over event args.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series.
        /// </summary>
        public PieSlice Series;
    }
}
