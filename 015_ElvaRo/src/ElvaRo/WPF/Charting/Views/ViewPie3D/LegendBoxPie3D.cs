using System;
using System.ComponentModel;
using System.Threading;
using ElvaRo.WPF.Charting.Views.View3D;

namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    /// <summary>
    /// LegendBox shows the slice names.
    /// </summary>
    [Serializable()]
    [Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : LegendBox3DBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool rjruo;

        /// <summary>
        /// Handler fields are NonSerialized, so subscribers are never carried through serialization
        /// of the legend box.
        /// </summary>
        [NonSerialized()]
        private SeriesTitleMouseMoveOverOnEventHandler m_evSeriesTitleMouseMoveOverOn = null;
        [NonSerialized()]
        private SeriesTitleMouseMoveOverOffEventHandler m_evSeriesTitleMouseMoveOverOff = null;

        /// <summary>
        /// Constructor. Not supported.
        /// </summary>
        public LegendBoxPie3D()
            : base()
        {
            ConstructorImplementation();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public LegendBoxPie3D(IChartNode owner)
            : base(owner)
        {
            ConstructorImplementation();
        }

        /// <summary>
        /// Common method for initialisations, called from each constructor.
        /// </summary>
        private void ConstructorImplementation()
        {
            // Defaults applied by both constructors: visible, vertical column layout, placed at
            // the right centre of the chart.
            m_bVisible = true;
            m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_position = LegendBoxPosition.RightCenter;
        }

        /// <summary>
        /// Act on user interactive device movement - call the OnSeriesTitleMouseMoveOver user event.
        /// </summary>
        /// <param name="bIn">True if device moved in over the series title, false if device moved out.</param>
        /// <param name="series">The series.</param>
        internal void ActOnUserInteractiveDeviceMovement(bool bIn, PieSlice series)
        {
            // A fresh args object is built per notification, and only when a handler for that
            // direction is attached.
            if (bIn)
            {
                // With no subscriber nothing is raised and no args object is allocated.
                if (m_evSeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();

                    args.Series = series;
                    m_evSeriesTitleMouseMoveOverOn(this, args);
                }
            }
            else
            {
                if (m_evSeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();

                    args.Series = series;
                    m_evSeriesTitleMouseMoveOverOff(this, args);
                }
            }
        }

        /// <summary>
        /// Returns the string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "";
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
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
        {
            add
            {
                // Lock-free subscribe: read the current list, build a combined delegate, and
                // publish it only if the field still holds what was read; otherwise another thread
                // changed it, so retry.
                SeriesTitleMouseMoveOverOnEventHandler prev;
                do
                {
                    prev = m_evSeriesTitleMouseMoveOverOn;
                    SeriesTitleMouseMoveOverOnEventHandler newh = (SeriesTitleMouseMoveOverOnEventHandler)Delegate.Combine(prev, value);
                    // The casts to object force a reference comparison, so the check asks "is it
                    // the same instance" rather than using delegate equality, which compares
                    // invocation lists.
                    if (Interlocked.CompareExchange(ref m_evSeriesTitleMouseMoveOverOn, newh, prev) == (object)prev)
                        break;
                } while (true);
            }
            remove
            {
                // Same compare-and-swap loop as add; removing a handler that is not attached
                // leaves the list unchanged, and removing the last one leaves the field null.
                SeriesTitleMouseMoveOverOnEventHandler prev;
                do
                {
                    prev = m_evSeriesTitleMouseMoveOverOn;
                    SeriesTitleMouseMoveOverOnEventHandler newh = (SeriesTitleMouseMoveOverOnEventHandler)Delegate.Remove(prev, value);
                    if (Interlocked.CompareExchange(ref m_evSeriesTitleMouseMoveOverOn, newh, prev) == (object)prev)
                        break;
                } while (true);
            }
        }




        /// <summary>
        /// Occurs when the mouse pointer moves out over the series title.
        /// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
        {
            add
            {
                // Same lock-free pattern as SeriesTitleMouseMoveOverOn, on the move-out handler
                // field.
                SeriesTitleMouseMoveOverOffEventHandler prev;
                do
                {
                    prev = m_evSeriesTitleMouseMoveOverOff;
                    SeriesTitleMouseMoveOverOffEventHandler newh = (SeriesTitleMouseMoveOverOffEventHandler)Delegate.Combine(prev, value);
                    if (Interlocked.CompareExchange(ref m_evSeriesTitleMouseMoveOverOff, newh, prev) == (object)prev)
                        break;
                } while (true);
            }
            remove
            {
                // Retries until the removal is published against an unchanged field.
                SeriesTitleMouseMoveOverOffEventHandler prev;
                do
                {
                    prev = m_evSeriesTitleMouseMoveOverOff;
                    SeriesTitleMouseMoveOverOffEventHandler newh = (SeriesTitleMouseMoveOverOffEventHandler)Delegate.Remove(prev, value);
                    if (Interlocked.CompareExchange(ref m_evSeriesTitleMouseMoveOverOff, newh, prev) == (object)prev)
                        break;
                } while (true);
            }
        }
    }
}
