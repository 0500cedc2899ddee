using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Views.View3D;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// LegendBoxPie3D class
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.ComponentModel.Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : LegendBox3DBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxPie3D()
        {
            // The parameterless constructor applies the same pie legend defaults as the owner
            // constructor.
            Init_LegendBoxPie3D();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxPie3D(IChartNode owner)
            : base(owner)
        {
            Init_LegendBoxPie3D();
        }

        /// <summary>
        /// Initialize variables.
        /// </summary>
        private void Init_LegendBoxPie3D()
        {
            // Both constructors share these defaults: the box is visible, in a vertical column
            // span, at the right centre.
            m_bVisible = true;
            m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_position = LegendBoxPosition.RightCenter;
        }

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>		
        [System.ComponentModel.Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>		
        [System.ComponentModel.Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>
        /// Occurs when the mouse pointer moves in over the series title.
        /// </summary>
        [field: NonSerialized()]
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

        /// <summary>
        /// Occurs when the mouse pointer moves out over the series title.
        /// </summary>
        [field: NonSerialized()]
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

        /// <summary>
        /// Mouse moved over series device position event handler.
        /// </summary>		
        internal override void MouseMovedOverNotification(bool bOver, UserInteractiveObject uio)
        {
            // If uio is not a PieSlice, s is null and the events still fire with a null Series.
            PieSlice s = uio as PieSlice;

            if (bOver)
            {
                // Event arguments are only built when a handler is attached.
                if (SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs arg = new SeriesTitleDeviceMovedEventArgs();
                    arg.Series = s;
                    SeriesTitleMouseMoveOverOn(this, arg);
                }
            }
            else if (SeriesTitleMouseMoveOverOff != null)
            {
                // The leave event carries the same slice as the enter event, so handlers can pair
                // the two.
                SeriesTitleDeviceMovedEventArgs arg = new SeriesTitleDeviceMovedEventArgs();
                arg.Series = s;
                SeriesTitleMouseMoveOverOff(this, arg);
            }
        }

        //----------------------------------------------------------------------------
        /// <summary>
        /// Converts the object to its string representation.
        /// </summary>
        /// <returns>The object's string representation.</returns>
        //----------------------------------------------------------------------------
        public override string ToString()
        {
            // An empty string keeps the expandable property row free of a type-name summary.
            return "";
        }
    }
}
