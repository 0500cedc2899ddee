/*
 * Places a point-shaped marker on an XY view at an X value, optionally tied to one X axis, and
 * lets the user drag it. The constructor stores the position settings and turns the given axis
 * into an index in the view's X-axis list. ResendReach later restores the axis reference from that
 * index when the reference is missing. During a drag, SetItemDragStartPosition records where the
 * cursor sits relative to the symbol centre, SetItemDragPosition converts cursor pixels into axis
 * values, and OnMouseInput updates either the X value or the pixel offset. OnMouseInput and the
 * XValue setter raise PositionChanged when the X value changes, and the property setters call
 * PerformLayoutEvent.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
	///<summary>
	///Chart event marker.
	///</summary>
	///<remarks>Inherits from EventMarkerCommonBase class.</remarks>
	[Serializable]
	[Description("Chart event marker class.")]
	[TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>
	{
		#region Fields
		/// <summary>
		/// Index into the owner view's X-axis list, with -1 meaning no axis. ResendReach uses it to
		/// rebuild the xAxis reference, and AssignXAxisIndex returns it while there is no owner
		/// view.
		/// </summary>
		internal int m_iAssignXAxisIndex;
		internal double m_dXValue;
		/// <summary>
		/// When false, dragging moves the marker by pixel offset instead of changing XValue, and
		/// SetItemDragPosition converts through the view's first X axis.
		/// </summary>
		internal bool m_bBindToXAxis = true;
		/// <summary>
		/// ORed with m_bClipInsideGraph and passed to CoordToValue, so dragged X values can be kept
		/// inside the axis range.
		/// </summary>
		internal bool m_bClipInsideXRange = true;
		internal ChartEventMarkerVerticalPosition m_enumVertPosition = ChartEventMarkerVerticalPosition.GraphCenter;
		#endregion


		#region Constructor
		///<summary>
		///Initializes a new instance of the ChartEventMarker class defining all its basic parameters.
		///</summary>
		///<param name="ownerView">A ViewXY to which the marker belongs.</param>
		///<param name="verticalPos">Vertical position of marker.</param>
		///<param name="bindToXAxis">Sets XY marker to be bound to a certain X axis.</param>
		///<param name="symbol">A PointShapeStyle that defines the symbol's style.</param>
		///<param name="axisX">XY-axis X-Axis.</param>
		///<param name="xValue">XY-axis X value.</param>
		///<param name="label">Marker's EventMarkerTitle label.</param>
		///<param name="offset">Marker offset in pixels.</param>
		public ChartEventMarker( ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY ownerView, 
			PointShapeStyle symbol,
			ChartEventMarkerVerticalPosition verticalPos, 
			bool bindToXAxis, 
			ElvaRo.WinForms.Charting.Axes.AxisX axisX, 
			double xValue,
			ElvaRo.WinForms.Charting.Titles.EventMarkerTitle label, 
			PointInt offset ) : base( ownerView )
		{
			// Init only sets visibility, so fields not assigned below keep their initializers.
			Init();

			m_dXValue = xValue;
			Label = label;
			m_bBindToXAxis = bindToXAxis;

			if ( axisX != null )
			{
				// A view without an X-axis list yields index -1, yet xAxis is still assigned
				// below.
				int index = ( ownerView.m_listXAxes != null ) ? ownerView.m_listXAxes.IndexOf( axisX ) : -1;
				m_iAssignXAxisIndex = index;
			}
			else
			{
				m_iAssignXAxisIndex = -1;
			}			
			this.xAxis = axisX;
			
			// X-range clipping starts out equal to the bind flag, so a bound marker is clipped and
			// an unbound one is not, until ClipInsideXRange changes it.
			m_bClipInsideXRange = bindToXAxis;

			Symbol = symbol;
			m_enumVertPosition = verticalPos;

			m_offset.m_iX = offset.X;
			m_offset.m_iY = offset.Y;
		}

		///<summary>
		///Initializes a new instance of the ChartEventMarker class with default settings.
		///</summary>
		public ChartEventMarker()
		{
			Init();
		}
		#endregion


		#region Init
		void Init()
		{
			m_bVisible = true;		
		}
		#endregion


		#region CreateSymbol
		/// <summary>
		/// Disposes any existing symbol and builds a fresh one with red, black and yellow colours,
		/// a rightward gradient and a 10 by 10 rectangle shape.
		/// </summary>
		protected override void CreateSymbol()
		{
			base.CreateSymbol();

			if ( m_symbol != null ) m_symbol.Dispose();
			m_symbol = new PointShapeStyle( this );

			// CalcColor receives both the UI-side and the internal colour field by reference,
			// together with the default colour.
			ChartTools.CalcColor( ref m_symbol.m_color1UI, Color.Red, ref m_symbol.m_color1 );
			ChartTools.CalcColor( ref m_symbol.m_color2UI, Color.Black, ref m_symbol.m_color2 );
			ChartTools.CalcColor( ref m_symbol.m_color3UI, Color.Yellow, ref m_symbol.m_color3 );

			m_symbol.m_enumLinearGradientDirection = Direction.Right;
			m_symbol.m_enumShape = Shape.Rectangle;

			m_symbol.m_dHeight = 10;
			m_symbol.m_dWidth = 10;
		}
		#endregion

			
		#region Commmon properties
		///<summary>
		///Bridge between UI level and low level. 
		///</summary>
		internal override VisualBasics.PointShapeStyle PropertyAccess
		{
			get
			{
				// The bridge object is created once and reused, and each read refreshes it from
				// the symbol. With no symbol, the values from the previous copy are returned.
				if ( m_psVB == null ) m_psVB = new VisualBasics.PointShapeStyle();
				if ( m_symbol != null ) PointShapeStyle.Copy( m_symbol, ref m_psVB );
				return m_psVB;
			}
		}

		///<summary>
		///Returns shape of symbol.
		///</summary>
		internal override Shape GetShapeType()
		{
			// The rectangle fallback matches the shape that CreateSymbol assigns.
			if ( m_symbol != null )
				return m_symbol.m_enumShape;
			else
				return Shape.Rectangle;
		}

		///<summary>
		///Returns texture image index of symbol.
		///</summary>
		internal override int TextureImageIndex 
		{ 
			get 
			{
				if ( m_symbol != null )
					return m_symbol.m_iTexImageIndex;
				else
					return -1;
			}
			set
			{
				// Without a symbol the value is dropped, and the getter keeps returning -1.
				if ( m_symbol != null )
				{
					m_symbol.m_iTexImageIndex = value;
				}
			}
		}
		#endregion


		#region Events
		[Description("Event marker X or Y value has been changed.")]
		public event PositionChangedEventHandler PositionChanged;
		///<summary>
		///The delegate to use for handlers that receive the PositionChanged event.
		///</summary>
		[Description("The delegate to use for handlers that receive the PositionChanged event.")]
		public delegate void PositionChangedEventHandler( object sender, PositionChangedChartEventMarkerEventArgs e );
		#endregion


		#region SetItemDragStartPosition
		protected override void SetItemDragStartPosition()
		{
			m_iDragStartPosX = m_iLastMouseX;
			m_iDragStartPosY = m_iLastMouseY;

			// Offset from the cursor to the symbol centre. With the symbol at x 100, width 10 and
			// the mouse at 102, the offset is (int)(100 + 5) - 102 = 3. Adding it to later cursor
			// positions keeps the grabbed point steady.
			m_iDragCenterPointOffsetX = (int) ( m_dSymbolX + m_symbol.Width / 2 ) - m_iLastMouseX;
			m_iDragCenterPointOffsetY = (int) ( m_dSymbolY + m_symbol.Height / 2 ) - m_iLastMouseY;

		}
		#endregion


		#region SetItemDragPosition
		///<summary>
		/// Sets new position for marker.
		/// </summary>
		/// <param name="x">new position of marker drag</param>
		/// <param name="y">new position of marker drag</param>
		/// <param name="FinalPosition">final position: user finished navigation</param>
		protected override void SetItemDragPosition( int x, int y, bool FinalPosition )
		{
			// Without an owner view nothing is computed, and m_dDragPositionNew keeps its previous
			// value.
			if ( m_owner.HasMouseRef( false ) && m_owner.m_viewXY != null )
			{
				AxisX axisX = xAxis;
				AxisY axisY = yAxis;
				Views.ViewXY.ViewXY view = m_owner.m_viewXY;

				// Unbound markers, and markers with no axis, convert through the view's first X
				// axis. The Y axis below falls back the same way.
				if ( axisX == null || !m_bBindToXAxis )
					axisX = ( view.m_listXAxes != null && view.m_listXAxes.Count > 0 ) ? view.m_listXAxes[ 0 ] : null;

				if ( axisY == null )
					axisY = ( view.m_listYAxes != null && view.m_listYAxes.Count > 0 ) ? view.m_listYAxes[ 0 ] : null;

				if ( axisX != null && axisY != null )
				{
					double newXValue;
					axisX.CoordToValue( x + m_iDragCenterPointOffsetX, out newXValue, m_bClipInsideGraph || m_bClipInsideXRange );
					double newYValue;
					// The marker's vertical pixel offset is removed before conversion. For
					// example, cursor y 200 with a centre offset of 3 and m_offset.m_iY of 10
					// gives 193.
					int iMouseY = y + m_iDragCenterPointOffsetY - m_offset.m_iY;
					// Clamps the pixel between the top margin and the plot bottom minus the bottom
					// margin, so the Y value stays inside the graph.
					if ( m_bClipInsideGraph )
					{
						if ( iMouseY < m_owner.m_viewXY.m_iMarginTop )
							iMouseY = m_owner.m_viewXY.m_iMarginTop;
						else if ( m_owner.PlotRect.Bottom - m_owner.m_viewXY.m_iMarginBottom < iMouseY )
							iMouseY = m_owner.PlotRect.Bottom - m_owner.m_viewXY.m_iMarginBottom;
					}
					axisY.CoordToValue( iMouseY, out newYValue );
					// Only the proposed position is stored here, and FinalPosition does not change
					// what is computed.
					m_dDragPositionNew = new PointDouble2D( newXValue, newYValue );
				}
			}
		}
		#endregion


		#region Position ( X -position, vertical position and X -axis )
		///<summary>
		///Defines if the marker is bound to X-axis by XValue.
		///</summary>
		[Description("Defines if the marker is bound to X-axis by XValue.")]
		[DefaultValue(true)]
		public bool BindToXAxis
		{
			set
			{
				m_bBindToXAxis = value;
				// Layout is requested on every set, even when the value is unchanged.
				PerformLayoutEvent( this, this, 0, "" );
			}
			get
			{
				return m_bBindToXAxis;
			}
		}

		///<summary>
		///Clip inside X-axis range.
		///</summary>
		[Description("Clip inside X-axis range.")]
		[DefaultValue(true)]
		public bool ClipInsideXRange
		{
			set
			{
				m_bClipInsideXRange = value;
				PerformLayoutEvent( this, this, 0, "" );
			}
			get
			{
				return m_bClipInsideXRange;
			}
		}

		///<summary>
		///Index of X-axis assigned to this series.
		///</summary>
		[Description("Index of X-axis assigned to this series.")]
		[DefaultValue(0)]
		public int AssignXAxisIndex
		{
			get
			{
				// With an owner, the index is read live from the axis reference, so it follows any
				// reordering of the list.
				if (m_owner.HasMouseRef( false ) && xAxis != null )
					return m_owner.m_viewXY.m_listXAxes.IndexOf( xAxis );
				else
					return m_iAssignXAxisIndex;
			}
			set 
			{
				// Without an owner, only the stored index changes, and ResendReach resolves the
				// axis later.
				if (m_owner.HasMouseRef( false ))
				{
					var lastXAxis = xAxis;
					// -1 clears the axis. Any other out-of-range value throws before the index is
					// stored.
					if ( value == -1 )
						xAxis = null;
					else if ( value >= 0 && value < m_owner.m_viewXY.m_listXAxes.Count )
						xAxis = m_owner.m_viewXY.m_listXAxes[ value ];
					else
						throw new System.Exception( Utils.dummy( -1650778547 ) /* Bad axis index */ );
					
					m_iAssignXAxisIndex = value;
					// Layout runs only when the axis reference actually changed.
					if ( xAxis != lastXAxis )
						PerformLayoutEvent( this, this, 0, "" );
				}
					
				m_iAssignXAxisIndex = value;
			}
		}

		///<summary>
		///Event marker vertical position.
		///</summary>
		[Description("Event marker vertical position.")]
		[DefaultValue(ChartEventMarkerVerticalPosition.GraphCenter)]
		public ChartEventMarkerVerticalPosition VerticalPosition
		{
			set
			{
				m_enumVertPosition = value;
				PerformLayoutEvent( this, this, 0, "" );
			}
			get
			{
				return m_enumVertPosition;
			}
		}

		///<summary>
		///X value of event.
		///</summary>
		[Description("X value of event.")]
		[DefaultValue(typeof(double),"0")]
		public double XValue
		{
			set
			{				
				// Setting an equal value does nothing: no event and no layout.
				if ( m_dXValue != value )
				{
					m_dXValue = value;

					#region Fire PositionChanged event
					// The event is raised only when there is an owner, and it fires before layout.
					// Handlers already see the new value in m_dXValue.
					if (m_owner.HasMouseRef( false ) && PositionChanged != null )
					{
						PositionChangedChartEventMarkerEventArgs args = new PositionChangedChartEventMarkerEventArgs();
						args.X = m_dXValue;
						args.Marker = this;
						PositionChanged( this, args );
					}
				#endregion

				uint flags = 0;
					m_bResendReach = false;
					PerformLayoutEvent( this, this, flags, "" );
				}
			}
			get
			{
				return m_dXValue;
			}
		}
		#endregion	


		#region Mouse Events ,OnMouseInput 
		internal override bool OnMouseInput( UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, MouseRef mMouseRef, bool bInside, bool bBeginBackgroundProcessing, bool bForBackgroundProcessing )
		{
			// Hidden or non-interactive markers ignore input and report it as unhandled.
			if ( !m_bVisible || !m_bUserInteraction ) return false;

			// The value is saved so that a change made by the base handling or by the drag
			// conversion below can be detected.
			double startValue = m_dXValue;
			bool result = base.OnMouseInput( e, eventType, mMouseRef, bInside, bBeginBackgroundProcessing, bForBackgroundProcessing );

			// Bound markers write the converted X straight into m_dXValue, which bypasses the
			// XValue setter. The event is raised below instead.
			if ( m_eInteractionState == InteractionState.Drag )
			{
				if ( !m_bBindToXAxis  )
				{
					m_offset.m_iX = m_iMouseX;
					m_offset.m_iY = m_iMouseY;
				}
				else if ( xAxis != null )
					xAxis.CoordToValue( m_iLastMouseX + m_iDragCenterPointOffsetX + m_iDragCenterPointAdjupsment, out m_dXValue, m_bClipInsideGraph || m_bClipInsideXRange );
			}

			// Equals treats NaN as equal to NaN, so a marker whose value stays NaN does not fire
			// repeatedly.
			if ( !m_dXValue.Equals( startValue ) && m_bVisible )
			{
				result = true;
				RedrawMarkerEvent = true;
				#region Fire PositionChanged event
				if ( PositionChanged != null )
				{
					PositionChangedChartEventMarkerEventArgs args = new PositionChangedChartEventMarkerEventArgs();
					args.Marker = this;
					args.X = m_dXValue;
					PositionChanged( this, args );
				} 
				#endregion
			}
			// The flag may also have been set by the base handling. Freeing the draw data makes
			// the next paint rebuild the marker.
			if ( RedrawMarkerEvent )
				FreeDrawData( false );


			return result;
		} 
		#endregion


		#region SettingsAssignFromRealTimeMarker 
		internal override bool ResendReach( IChartNodeInt node )
		{
			bool result = base.ResendReach( node );
			// Reattaches the axis only when the marker is bound, has no axis, has an owner view
			// with an X-axis list, and the stored index is within range.
			if ( xAxis == null && m_bBindToXAxis && m_owner.HasMouseRef( false ) && m_owner.m_viewXY != null && m_owner.m_viewXY.m_listXAxes != null && m_iAssignXAxisIndex >= 0 && m_iAssignXAxisIndex < m_owner.m_viewXY.m_listXAxes.Count )
				xAxis = m_owner.m_viewXY.m_listXAxes[ m_iAssignXAxisIndex ];

			return result;
		} 
		#endregion


		#region ToString
		///<summary>
		///Return base class ToString.
		///</summary>
		public override string ToString()
		{
			return "";
		}
		#endregion
	}
}
