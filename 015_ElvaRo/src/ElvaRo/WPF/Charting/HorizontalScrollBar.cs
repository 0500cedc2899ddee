/*
 * Defines a horizontal scroll bar for a chart, built on a shared scroll bar base, plus a plain
 * exception type. Every constructor runs the base constructor and then InitializeDefaults, which
 * sets the bar's default size and button symbol angle. When the owner disposes the bar, rbriy
 * takes it out of the chart's list of horizontal scroll bars. Setting Alignment stores the value
 * and raises a property change notification.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{

    /// <summary>
    /// Horizontal scrollbar. Values use unsigned 64-bit integer value range.
    /// </summary>
    [Serializable]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
    public class HorizontalScrollBar : ScrollBarBase
    {

        /// <summary>
        /// Starts as BelowGraph and is read and written through the Alignment property.
        /// </summary>
        internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;


        /// <summary>
        /// HorizontalScrollBar constructor.
        /// </summary>
        /// <param name="owner">LightningChart</param>
        public HorizontalScrollBar( LightningChart owner ) : base( owner )
        {
            // Defaults are applied after the base constructor has run, so they replace anything
            // the base set for size.
            InitializeDefaults( );
        }

        /// <summary>
        /// HorizontalScrollBar constructor.
        /// </summary>
        public HorizontalScrollBar( )
        {
            InitializeDefaults( );
        }

        internal HorizontalScrollBar( IChartNode owner ) : base( owner )
        {
            InitializeDefaults( );
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

        internal override void rbriy( ChartNode node )
        {
            // Removal happens only when the owner is disposing the bar and the parent, its chart
            // and the list are all non-null; otherwise nothing happens. The node must be a
            // HorizontalScrollBar, or the cast throws.
            if( m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_listHorizontalScrollBars != null )
            {
                m_Parent.Chart.m_listHorizontalScrollBars.Remove( ( HorizontalScrollBar ) node );
            }
        }

        private void InitializeDefaults( )
        {
            // Any size object already present is disposed before the default size of 100 by 20
            // replaces it.
            if( m_size != null ) m_size.Dispose( );
            m_size = new SizeDoubleXY( 100d, 20d );
            m_buttonOptions.m_symbol.m_dAngle = 30d;
        }

        /// <summary>
        /// Alignment.
        /// </summary>
        [Description( "Alignment." )]
        public HorizontalScrollBarAlignment Alignment
        {
            get
            {
                return m_alignment;
            }
            set
            {
                m_alignment = value;
                // Every assignment triggers OnPropertyChanged with flag 512, even when the new alignment
                // equals the old one.
                OnPropertyChanged( this, this, 512u, "" );
            }
        }

    }

    public class WorkAroundWarpException : System.Exception
    {
        public WorkAroundWarpException()
        {
        }

        public WorkAroundWarpException(string message) : base(message)
        {
        }

        public WorkAroundWarpException(string message, System.Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor; it passes info and context straight to the base exception.
        /// </summary>
        protected WorkAroundWarpException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
