using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Horizontal scrollbar. Values use unsigned 64-bit integer value range.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
    public class HorizontalScrollBar : ScrollBarBase
    {
        /// <summary>
        /// The default alignment is below the graph.
        /// </summary>
        internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;

        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        public HorizontalScrollBar(LightningChart owner) : base(owner)
        {
            // All constructors run the same setup, so the default size and arrow angle do not
            // depend on which constructor is used.
            this.InternalConstructorWork();
        }

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		public HorizontalScrollBar()
		{
			this.InternalConstructorWork();
		}
        
        
        internal HorizontalScrollBar(IChartNode owner) : base(owner)
        { 
            this.InternalConstructorWork();
        }


		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		internal override void ImplDispose(ChartNode node)
        {
            LightningChart ownr = this.m_Parent as LightningChart;
            // The scroll bar is removed from the owner list only when the owner is a LightningChart and the bar is being disposed explicitly
            // (m_bDisposeCompleted).
            if (this.m_bDisposeCompleted && ownr != null && ownr.m_listHorizontalScrollBars != null)
            {
                ownr.m_listHorizontalScrollBars.Remove((HorizontalScrollBar)node);
            }
           
        }

		
		private void InternalConstructorWork()
		{
			// Disposes any size object set up by the base constructor before replacing it, so it
			// is not left undisposed.
			if (this.m_size != null) this.m_size.Dispose();
			// The default size is 100 by 20, with width along the bar.
			this.m_size = new SizeDoubleXY(100.0, 20.0);
			m_buttonOptions.m_symbol.m_dAngle = 30.0;
		}


        /// <summary>
        /// Alignment.
        /// </summary>
        [Description("Alignment.")]
        public HorizontalScrollBarAlignment Alignment
        {
            get { return m_alignment; }
            set
            {
                m_alignment = value;
				// Alignment moves the bar, so both the graphic flag and the position flag are
				// raised.
				this.ExecPropertyChanged(this, this, (uint)(ChartChangeFlags.Graphic | ChartChangeFlags.ScrollBarPositionChanged), "");
            }
        }
        
     }  
}
