using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM {
	/// <summary>
	/// Represents a vertical scroll bar control. Values use unsigned 64-bit integer value range.
	/// </summary>
	///<remarks>
	/// <p/>The VerticalScrollBar provides a simple graphical method for the user to navigate through a large amount of data,
	/// or as a speed control. It consists of a scroll box for dragging proportionately, scroll arrow buttons
	/// for step-by-step scrolling, and scroll bar paging areas that let the user scroll the data by large or
	/// small amounts at a time.
	/// <p/>Most of the properties, events, and methods of the VerticalScrollBar control are used to refine scroll
	/// bar behavior.
	///</remarks>
	[Serializable, Description("Represents a vertical scroll bar control. Values use unsigned 64-bit integer value range.")]
	public class VerticalScrollBar : ScrollBarBase {
		#region Variables

		#region Serialized

		internal VerticalScrollBarAlignment m_alignment = VerticalScrollBarAlignment.RightToGraph;

		#endregion

		#endregion






		#region Construction and destruction

		/// <summary> Default constructor. </summary>
		public VerticalScrollBar() : base() {

			Init();
		}

		/// <summary> Local chart constructor. </summary>
		public VerticalScrollBar( LightningChart owner ) : base( owner ) {

			Init();
		}

		internal override void muegk(ChartNode node) {
			// The bar is removed from the chart's vertical scroll bar list only when rbfhb is set
			// and the owner chain is complete.
			if( m_bIsDisposedByOwner && (m_owner != null) && (m_owner.Chart != null) && (m_owner.Chart.m_listVerticalScrollBars != null) ) {
				m_owner.Chart.m_listVerticalScrollBars.Remove( (VerticalScrollBar)node );
			}
		}
		
		internal VerticalScrollBar(IChartNode axisY):base(axisY){
			Init();
		}

		/// <summary> Destructor of VerticalScrollBar. </summary>
		protected override void Dispose( bool disposing ) {

			base.Dispose(disposing);
		}

		private void Init() {
			// The gradients, the symbol angle and the default size of 20 by 100 turn the base
			// bar's settings to suit a vertical layout.
			this.m_backgroundFill.m_dGradientDirection = 180;
			this.m_buttonOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;
			this.m_buttonOptions.m_symbol.m_dAngle = 180;
			this.m_scrollThumbOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;
			if( m_size != null ) { m_size.Dispose(); }
			m_size = new SizeDoubleXY(20, 100);
		}
		#endregion


		#region Properties

		/// <summary> Alignment. </summary>
		[Description("Alignment.")]
		public VerticalScrollBarAlignment Alignment {
			get { return m_alignment; }
			set { m_alignment = value;
				// Alignment uses change flag 512 rather than 0, unlike the other setters here.
				ChildPropertyChanged(this, this, 512, "");}
		}
		#endregion
	}
}
