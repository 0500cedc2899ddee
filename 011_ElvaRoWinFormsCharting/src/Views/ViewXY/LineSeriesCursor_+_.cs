/*
 * Holds the setter bodies behind the public properties. They resolve an X-axis index to an axis
 * object, set the style objects (falling back to defaults when given null), and move the X value.
 * Moving the X value raises PositionChanged synchronously and passes the handler's rendering
 * choice on to ExecPropertyChanged.
 */
using System;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{	
	public partial class LineSeriesCursor
	{
        #region Change after the property value settings
        #region m_iAssignXAxisIndex
        // __iAssignXAxisIndexBeforeLayout
        private
		void __iAssignXAxisIndexBeforeLayout( int iIndex )
		{
			// Without a valid chart, only the index is stored and it is resolved later.
			if( ChartExtensions.IsValid( m_Chart, false ) )
			{
				var oldAxis = m_axisX;

				if( iIndex == -1 )
				{
					this.m_axisX = null;
				}
				else if( iIndex >= 0 && iIndex < ( m_Chart.m_viewXY.m_listXAxes != null ? m_Chart.m_viewXY.m_listXAxes.Count : 0 ) )
				{
					m_axisX = m_Chart.m_viewXY.m_listXAxes[iIndex];
				}
				else
				{
					// Any index below -1 or at least the axis count throws, and the stored index
					// is left unchanged.
					throw new Exception( "AxisX index out of range." );
				}

				m_iAssignXAxisIndex = iIndex;

				// Change notification is sent only when the resolved axis object actually differs.
				if (m_axisX != oldAxis)
				{
					ExecPropertyChanged(this, this, 0, "");
				}
			}
			m_iAssignXAxisIndex = iIndex;
		}
		#endregion
		#region m_lineStyle
		// __lineStyleBeforeLayout
		private
		void __lineStyleBeforeLayout( LineStyle ChangeThis )
		{
			// Assigning null does not leave the style empty; it rebuilds the default line style.
			m_lineStyle = ChangeThis;
			if( m_lineStyle != null )
			{
				m_lineStyle.ChangeParentChartNode(this);
			}
			else
			{
				_InitialiseLineStyle();
			}
		}
		#endregion
		#region m_dXValue
        /// <summary>
        /// Sets the cursor X value and fires the PositionChanged event.
        /// </summary>
        /// <param name="dXValue"></param>
        private
		void __dXValueBeforeLayout( double dXValue )
		{
			// The snap/drag flag is cleared even when the value is unchanged.
			m_bNewPositionFiresObjectUpdate = false;

			// An equal value returns early, so no event is raised and no change notification is
			// sent.
			if( m_dXValue == dXValue )
			{
				return;
			}

			// Update position.
			_UI_SetCursorLocation( dXValue );

			uint uChartChanges = 0;
            bool cancelRendering = false;

            if (ChartExtensions.IsValid(m_Chart, false) && PositionChanged != null)
            {
                PositionChangedEventArgs dragdropArgs = new PositionChangedEventArgs();
                dragdropArgs.CancelRendering = cancelRendering;
                // NewValue is read after the location update, so it equals the requested dXValue.
                dragdropArgs.NewValue = m_dXValue;
                dragdropArgs.Cursor = this;

                PositionChanged(this, dragdropArgs);
                cancelRendering = dragdropArgs.CancelRendering;
            }
            if (cancelRendering)
            {
                // If any handler sets CancelRendering, bit 32768 is added to the change flags
                // passed to ExecPropertyChanged.
                uChartChanges |= 32768u;
            }

            ExecPropertyChanged(this, this, uChartChanges, "");
		}


        /// <summary>
        /// Moves the cursor without raising PositionChanged or sending change notification.
        /// </summary>
        internal void _UI_SetCursorLocation(double dXValue)
        {
            m_dXValue = dXValue;
        }
		#endregion
		#region m_pointStyle
		// __pointStyleBeforeLayout
		private
		void __pointStyleBeforeLayout( PointShapeStyle ChangeThis )
		{
			// As with the line style, null rebuilds the default point style.
			m_pointStyle = ChangeThis;
			if( m_pointStyle != null )
			{
				m_pointStyle.ChangeParentChartNode(this);
			}
			else
			{
				_InitialisePointStyle();
			}
		}
		#endregion
		#endregion
	}
}
