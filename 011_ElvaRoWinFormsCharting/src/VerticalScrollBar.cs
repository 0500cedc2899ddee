using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.TypeConverters;


namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Represents a vertical scroll bar control. Values use unsigned 64-bit integer value range.
	/// </summary>
	[Serializable()]
	[TypeConverter( typeof(GeneralTypeConverter) )]
	[Description( "Represents a vertical scroll bar control. Values use unsigned 64-bit integer value range.")]
	public class VerticalScrollBar : ScrollBarBase
	{
		#region internal members

		internal VerticalScrollBarAlignment m_alignment = VerticalScrollBarAlignment.RightToGraph;

		#endregion

		/// <summary>
		/// Create an instance of VerticalScrollBar class.
		/// </summary>
		public VerticalScrollBar() : base()
		{
			Init();
		}

		/// <summary>
		/// Create an instance of VerticalScrollBar class and assign an owner.
		/// </summary>
		public VerticalScrollBar( LightningChart owner ) : base( owner )
		{
			Init();
		}

		internal VerticalScrollBar( IChartNode chartNode ) : base( chartNode )
		{
			Init();
		}

		/// <summary>
		/// Dispose VerticalScrollBar object.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void Init()
		{
			// Gradient directions and the symbol angle are turned so that the horizontal base
			// styling suits vertical layout.
			m_backgroundFill.m_dGradientDirection = 180.0;

			// rotate 90 deg to right
			m_buttonOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;

			m_buttonOptions.m_symbol.m_dAngle = 180.0;

			// vertical scrollbar filling gradient is left to right
			m_scrollThumbOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;

			// size
			if( m_size != null )
				m_size.Dispose();
			// 20 px width, 100 px height
			m_size = new SizeDoubleXY( 20.0, 100.0 );
		}


		#region properties

		/// <summary>
		/// Alignment.
		/// </summary>
		[DefaultValue(VerticalScrollBarAlignment.RightToGraph)]
		[Description( "Alignment.")]
		public VerticalScrollBarAlignment Alignment
		{
			get{ return m_alignment; }
			set
			{
				m_alignment = value;

				// call parent
				ExecPropertyChanged( this, this, 0x200, "" );
			}
		}
		#endregion
	}
}
