using System;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{	
	public partial class LineSeriesCursor
	{
        #region m_iAssignXAxisIndex
        /// <summary>
		///		Index of X-axis assigned to this cursor.
		/// </summary>
		[Description( "Index of X-axis assigned to this cursor." )]
		[DefaultValue( 0 )]
		public
		int AssignXAxisIndex
		{
			get
			{
				if( ChartExtensions.IsValid( m_Chart, false ) && ( m_axisX != null ) )
				{
					// While the chart is usable the index is read live from the axis list, so it
					// follows reordering and becomes -1 if the axis was removed.
					return m_Chart.m_viewXY.m_listXAxes.IndexOf( m_axisX );
				}

				return m_iAssignXAxisIndex;
			}
			set
			{
				// Throws for indices other than -1 that are outside the axis list, but only when
				// the chart is usable.
				__iAssignXAxisIndexBeforeLayout( value );
			}
		}
		#endregion
		#region m_lineStyle
		/// <summary>
		///		Line style.
		/// </summary>
		[Description( "Line style." )]
		public
		LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				// Setting null does not clear the style; a new default style is created.
				__lineStyleBeforeLayout( value );
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_bThinHairCross
		/// <summary>
		/// Draw haircross horizontal line as 1px width, otherwise as wide as vertical.
		/// </summary>
		[Description("Draw haircross horizontal line as 1px width, otherwise as wide as vertical.")]
		[DefaultValue(false)]
		public bool ThinHairCross
        {
			get
			{
				return m_bThinHairCross;
			}
			set
			{
				m_bThinHairCross = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_bHairCrossColorMixing
		/// <summary>
		/// Use cursor and dataseries colors or just cursor color for haircross.
		/// </summary>
		[Description("Use cursor and dataseries colors or just cursor color for haircross.")]
		[DefaultValue(false)]
		public bool HairCrossColorMixing
		{
			get
			{
				return m_bHairCrossColorMixing;
			}
			set
			{
				m_bHairCrossColorMixing = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_dXValue
		/// <summary>
		///		X-value.
		/// </summary>
		[Description( "X-value." )]
		[DefaultValue( typeof( double ), "0" )]
		public
		double ValueAtXAxis
		{
			get
			{
				return m_dXValue;
			}
			set
			{
				__dXValueBeforeLayout( value );
			}
		}
		#endregion
		#region m_enumStyle
		/// <summary>
		///		Cursor style.
		/// </summary>
		[Description( "Cursor style." )]
		[DefaultValue( CursorStyle.PointTracking )]
		public
		CursorStyle Style
		{
			get
			{
				return m_enumStyle;
			}
			set
			{
				m_enumStyle = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_pointStyle
		/// <summary>
		///		Tracking point style.
		/// </summary>
		[Description( "Tracking point style." )]
		public
		PointShapeStyle TrackPoint
		{
			get
			{
				return m_pointStyle;
			}
			set
			{
				__pointStyleBeforeLayout( value );
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_bFullHeight
		/// <summary>
		///		Full cursor height.
		/// </summary>
		[Description( "Full cursor height." )]
		[DefaultValue( false )]
		public
		bool FullHeight
		{
			get
			{
				return m_bFullHeight;
			}
			set
			{
				m_bFullHeight = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_bSnapToPoints
		/// <summary>
		///		When moving the cursor, jumps the cursor to nearest series point.
		/// </summary>
		[Description("When moving the cursor, jumps the cursor to nearest series point.")]
		[DefaultValue( false )]
		public bool SnapToPoints
		{
			get
			{
				return m_bSnapToPoints;
			}
			set
			{
				m_bSnapToPoints = value;
				// Resets any pending snap update so that a stale flag does not last past a mode
				// change.
				m_bNewPositionFiresObjectUpdate = false;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_bIndicateTrackingYRange
		/// <summary>
		///		When Cursor style is set to 'TrackSeries', and multiple series values hit on same cursor X position, adjusts series tracking horizontal line height to match the minimum and maximum value on current cursor position.
		/// </summary>
		[Description( "When Cursor style is set to 'TrackSeries', and multiple series values hit on same cursor X position, adjusts series tracking horizontal line height to match the minimum and maximum value on current cursor position." )]
		[DefaultValue( false )]
		public
		bool IndicateTrackingYRange
		{
			get
			{
				return m_bIndicateTrackYRange;
			}
			set
			{
				m_bIndicateTrackYRange = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
        #endregion
        #region m_bVisible
        /// <summary>
        ///		Is cursor visible or not.
        /// </summary>
        [Description("Is cursor visible or not.")]
        [DefaultValue(true)]
        public
        bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
        #endregion
        #region m_bBehind
        /// <summary>
        ///		Is cursor behind series or front.
        /// </summary>
        [Description("Is cursor behind series or front.")]
        [DefaultValue(false)]
        public bool Behind
		{
			get
			{
				return m_bBehind;
			}
			set
			{
				m_bBehind = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#region m_dMouseGrabPadding
		/// <summary>
		///		Grab padding is used to widen the active area. The area is widened on both sides the specified amount.
		/// </summary>
		[Description( "Grab padding is used to widen the active area. The area is widened on both sides the specified amount." )]
		[DefaultValue( 1f )]
		public
		double GrabPadding
		{
			get
			{
				return m_dMouseGrabPadding;
			}
			set
			{
				// The value is clamped to 0..50, e.g. 80 is stored as 50 and -3 as 0; equal values
				// cause no redraw.
				if( m_dMouseGrabPadding != value )
				{
					if( value < 0 )
					{
						m_dMouseGrabPadding = 0;
					}
					else if( value > 50 )
					{
						m_dMouseGrabPadding = 50;
					}
					else
					{
						m_dMouseGrabPadding = value;
					}
					ExecPropertyChanged(this, this, 0, "");
				}
			}
		}
        #endregion
    }
}
