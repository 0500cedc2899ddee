/*
 * Provides a draggable vertical cursor on an XY view that is tied to one X axis and reports its X
 * position. The constructor records the axis and that axis's index in the owner's X-axis list,
 * then builds the default line and point styles. ChangeParentChartNode re-parents the styles and
 * brings the axis object and its index back into agreement. IsPositionOver hit-tests the drawn
 * line rectangle, widened by the grab padding, and then any extra grab rectangles. PositionChanged
 * is either raised directly by the X setter or queued by _Events_Cursor_AddPositionChanged so the
 * caller can dispatch it later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{	
	/// <summary>
	///		Line series cursor allows tracking and evaluating line series values.
	/// </summary>
	[Serializable]
	[Description( "Line series cursor allows tracking and evaluating line series values." )]
	public partial class LineSeriesCursor : DraggableObject, IDisposable
	{
        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LineSeriesCursor(ViewXY owner, AxisX axisX)
            : base(owner)
		{
			// The axis is stored first; if the owner has no chart, the index keeps its default of
			// 0 and is reconciled later by ChangeParentChartNode.
			m_axisX = axisX;

			if( owner.m_Chart != null )
			{
				// IndexOf gives -1 when the axis is not in the owner's list, and a null list also
				// gives -1.
				m_iAssignXAxisIndex = ( owner.m_listXAxes != null ? owner.m_listXAxes.IndexOf( axisX ) : -1 );
			}

			// Styles are created last because they take this cursor as their parent node.
			Initialize();
		}

        /// <summary>
        /// Constructor for the serialization.
        /// </summary>
        public LineSeriesCursor()
		{
			// A cursor built this way has no owner or axis; only the default styles exist until it
			// is attached.
			Initialize();
		}

        private void Initialize()
        {
            _InitialiseLineStyle();
            _InitialisePointStyle();
        }

        /// <summary>
        /// Sets the default line: the cursor's default color and a width of 5.
        /// </summary>
        private void _InitialiseLineStyle()
        {
            m_lineStyle = new LineStyle(this);
            ChartTools.AssignColor(ref m_lineStyle.natja, ChartExtensions.ColorToRD(DefaultColors.LineSeriesCursor), ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = (5);
        }

        private void _InitialisePointStyle()
        {
            m_pointStyle = new PointShapeStyle(this);
            // The default marker is a 16 by 16 cross turned 45 degrees with no border, so it
            // appears as an X.
            m_pointStyle.m_enumShape = Shape.Cross;
            m_pointStyle.m_dAngle = (45);
            m_pointStyle.m_dBorderWidth = (0);
            m_pointStyle.m_dHeight = (16);
            m_pointStyle.m_dWidth = (16);
            // Both marker colors have alpha 150 out of 255, so the marker is partly transparent
            // over the series.
            ChartTools.AssignColor(ref m_pointStyle.m_color1, ColorRD.FromArgb(150, ColorRD.Black), ref m_pointStyle.m_color1UI);
            ChartTools.AssignColor(ref m_pointStyle.m_color2, ColorRD.FromArgb(150, ColorRD.White), ref m_pointStyle.m_color2UI);
        }
        #endregion

        #region Disposure
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [Description("Clean up any resources being used.")]
		protected override
		void Dispose( bool disposing )
		{
			// Owned objects are disposed only on the disposing path, but the fields are set to
			// null on both paths.
			if( disposing )
			{
				if( m_pointStyle != null )
				{
					m_pointStyle.Dispose();
				}

				if( m_lineStyle != null )
				{
					m_lineStyle.Dispose();
				}

				if( m_recMouseGrabAreas != null )
				{
					m_recMouseGrabAreas.Clear();
				}

				if (m_runtimeDIProps != null)
				{
					m_runtimeDIProps.Dispose();
				}
			}

			// With these fields null, the null checks above skip them if Dispose runs again.
			m_pointStyle = null;
			m_lineStyle = null;
			m_recMouseGrabAreas = null;
            m_runtimeDIProps = null;

			base.Dispose( disposing );
		}
        #endregion

        #region OnDeserialized
        [OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
        {
            // The grab-area list is NonSerialized and comes back null after deserialization, so it
            // is recreated here; without it the foreach in IsPositionOver would fail.
            m_recMouseGrabAreas = new List<RectangleRD>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Predicate for selecting the line series tracked by the cursor.
        /// </summary>
        public Predicate<ITrackable> TrackLineSeries
        {
            get;
            set;
        }

        /// <summary>
        /// Function for solving the Y value of a tracked line series.
        /// </summary>
        public Func<ITrackable, LineSeriesCoordinateSolveResult?> SolveYValue
        {
            get;
            set;
        }

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable( false )]
		[Description( "Owner view." )]
		public
		ViewXY OwnerView
		{
			get
			{
				// Returns null when the parent is not a ViewXY.
				return m_Parent as ViewXY;
			}
		}


		/// <summary>
		///		Set subnode owners.
		/// </summary>
		[Description( "Set subnode owners." )]
		internal override
		bool ChangeParentChartNode( IChartNodeInt owner )
		{
			// bChange becomes true if the base node or either style changed parent.
			bool bChange = base.ChangeParentChartNode( owner );

			if( this.m_pointStyle != null )
			{
				bChange |= this.m_pointStyle.ChangeParentChartNode( this );
			}

			if( this.m_lineStyle != null )
			{
				bChange |= this.m_lineStyle.ChangeParentChartNode( this );
			}

			// Keeps the axis and its index consistent once the cursor belongs to a valid chart.
			if( ChartExtensions.IsValid( m_Chart, false ) && m_Chart.m_viewXY != null )
			{
				ViewXY viewXY = ( (LightningChart)m_Chart ).m_viewXY;
				if( this.m_axisX == null )
				{
					// With no axis, the getter returns the stored index and the setter resolves it
					// to an axis object; an out-of-range stored index throws there.
					this.AssignXAxisIndex = this.AssignXAxisIndex;
				}
				else if( this.m_axisX != null )
				{
					if ((viewXY.m_listXAxes != null ? viewXY.m_listXAxes.IndexOf(this.m_axisX) : -1) < 0)
					{
						// The axis is no longer in the view's list, so index -1 clears m_axisX.
						this.AssignXAxisIndex = -1;
					}
				}
			}

			return bChange;
		}

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                // DIP input is converted to pixels so it can be compared with the pixel rectangles
                // below.
                DipToPixels(ref x, ref y);
            }

            bool retval = false;

            // Only the horizontal range is widened by the grab padding. Example: a line rectangle
            // with X=100 and Right=101 and padding 1 accepts x from 99 to 102.
            if (x >= m_recLinePath.X - m_dMouseGrabPadding &&
                x <= m_recLinePath.Right + m_dMouseGrabPadding &&
                y >= m_recLinePath.Y &&
                y <= m_recLinePath.Bottom)
            {
                retval = true;
            }
            else
            {
                retval = false;

                // The loop does not stop at the first hit; any matching rectangle makes the result
                // true.
                foreach (RectangleRD rc in m_recMouseGrabAreas)
                {
                    if (x >= rc.X && x <= rc.Right &&
                        y >= rc.Y && y <= rc.Bottom)
                        retval = true;
                }
            }

            return retval;
        }
        #endregion

        #region User Interaction

		/// <summary>
		///		User interface proxy for setting proper cursor.
		/// </summary>
		public override
		void SetProperCursor()
		{
			// The split cursor is shown only when dragging is allowed and the interaction is in
			// one of these states; otherwise the default cursor is used.
			if( m_bAllowDragging )
			{
				if( ( m_eInteraction == UserInteractiveObject.InteractionState.IdleOver )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Drag )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Selecting )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Selected )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Release) )
				{
					// Cursor ( horzontal / vertical )
					SetChartCursor(MouseCursors.VSplit);
					return;
				}
			}

			// Cursor ( default )
			SetChartCursor(MouseCursors.Default);
		}
        #endregion //UI actions

		/// <summary>
		/// The event is queued instead of raised here, and only if handlers are subscribed when
		/// this runs; CancelRendering starts as false.
		/// </summary>
		internal void _Events_Cursor_AddPositionChanged( Queue<DelegateListEntry> quData, double dXValue )
		{
			if( PositionChanged != null )
			{
				PositionChangedEventArgs dragdropArgs = new PositionChangedEventArgs();
				dragdropArgs.CancelRendering = false;
				dragdropArgs.NewValue = dXValue;
				dragdropArgs.Cursor = this;

				DelegateListEntry Event = new DelegateListEntry( PositionChanged, new object[] { this, dragdropArgs } );
				quData.Enqueue( Event );
			}
		}
		/// <summary>
		/// Returns cursor description.
		/// </summary>
		public override string ToString()
		{
			// Always returns an empty string.
			return "";
		}

        #region PublicEvents

        /// <summary>
        /// Cursor position on X-axis has changed.
        /// </summary>
        [Description("Cursor position on X-axis has changed.")]
		[field: NonSerialized]
		public event PositionChangedEventHandler PositionChanged;

		#endregion
	}
}
