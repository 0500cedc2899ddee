#region Using directives

using System;
using System.ComponentModel;
using System.Windows;

#endregion

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Horizontal scroll bar, uses unsigned 64-bit int value range.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
	public class HorizontalScrollBar : ScrollBarBase
	{
#region Private and Internal fields and properties
		/// <summary>
		/// Layout change is notified when this is set through Alignment.
		/// </summary>
		internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;
#endregion

#region Constructor
		/// <summary>
		/// Initializes new instance
		/// </summary>
		public HorizontalScrollBar(LanneRen owner)
			: base(owner)
		{
			// Every constructor runs Init so the default size and arrow angle are always applied.
			Init();			
		}

		/// <summary>
		/// Initializes new instance
		/// </summary>
		public HorizontalScrollBar()
		{
			Init();			
		}

		/// <summary>
		/// Initializes new instance
		/// </summary>
		internal HorizontalScrollBar(IChartNode owner): base(owner)
		{
			Init();
		}

#endregion

#region Private and Internal methods

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initializes size and other properties
		/// </summary>
		private void Init()
		{
            // Disposes any size the base created before replacing it, so the old instance is not
            // leaked.
            if (m_size != null)
                m_size.Dispose();
			m_size = new SizeDoubleXY(100, 20);
            // Assumes the base has already created the button options and their symbol.
            m_buttonOptions.m_symbol.m_dAngle = 30;
		}
#endregion

#region Public properties
		/// <summary>
		/// Gets or sets the scrollbar alignment.
		/// Default: HorizontalScrollBarAlignment.BelowGraph.
		/// </summary>
		[Description("Alignment.")]
		public HorizontalScrollBarAlignment Alignment
		{
			get { return m_alignment; }
			set
			{
				m_alignment = value;
				// Alignment moves the bar, so a layout change is signalled rather than a data
				// change.
				NotifyPropertyChange(this, this, (uint)NotifyFlags.LayoutChanged, "");
			}
		}
#endregion
	}
}
