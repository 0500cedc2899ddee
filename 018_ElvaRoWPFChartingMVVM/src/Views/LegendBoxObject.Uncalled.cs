// Out of the build: first-commit members of LegendBoxObject.cs, kept verbatim. Uncalled (no caller in 017/018): legend-entry mouse handlers written on members declared nowhere (ViewBase.m_pnMouseCoord, LightningChart.UserInteraction, series m_bHighlighted).
using RD1=ElvaRo.RenderingDefinitions;
using C1=ElvaRo.WPF.ChartingMVVM;
using VwT=ElvaRo.WPF.ChartingMVVM.Views;
using IL=System.Runtime.Serialization;
using TD1=ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.Windows;
using SWF = System.Windows.Forms;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
	public partial class LegendBoxObject : IDisposable
	{
		#region Shnaths on mouse
		/// <summary>
		/// Hover handling for one entry. Returns true only when the pointer is over the title box
		/// and hover highlighting is on; in that case the legend becomes the mouse element and the
		/// object is highlighted. Otherwise a highlight left from an earlier pass is cleared and a
		/// redraw requested.
		/// </summary>
		internal bool OnMouseMoveNoMouseButtons(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase m_view)
		{
			// is mouse over title?
			if(m_obj is C1::SeriesXY.SeriesBaseXY)
			{
				C1::SeriesXY.SeriesBaseXY s = m_obj as C1::SeriesXY.SeriesBaseXY;
				bool bWasHighlighted = false;
				if(s != null)
					bWasHighlighted = s.m_bHighlighted;

				// Both the passed point and the view's stored mouse point must lie inside the
				// title box; edges count as inside.
				if(parElement.m_bHighlightSeriesWhenMouseOverTitle &&
					xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom &&
					m_view.m_pnMouseCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseCoord.Y <= m_rectTitleBox.Bottom)
				{
					m_view.m_chart.UserInteraction.MouseElement = parElement;
					parElement.m_obj = m_obj;
					// A redraw is needed only when the highlight state actually changes, so
					// repeated moves over the same title do not redraw.
					parElement.m_bNeedRedraw = !bWasHighlighted;
					if(s != null)
					{
						// setting this series as highlighted
						s.m_bHighlighted = true;
						// Cached draw data is dropped only on the transition, so the series is
						// rebuilt once in its highlighted style.
						if(!bWasHighlighted)
							s.FreeDrawData(false);
					}
					return true;
				}
				// The pointer is not on this title, so the highlight is cleared; the check below
				// compares with the earlier state to redraw only on a change.
				if(s != null)
					s.m_bHighlighted = false;
				
				if(s != null && bWasHighlighted != s.m_bHighlighted)
				{
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = true;
					s.FreeDrawData(false);
				}
			}
			else if(m_obj is C1::Series3D.SeriesBase3D)
			{
				C1::Series3D.SeriesBase3D s = m_obj as C1::Series3D.SeriesBase3D;
				bool bWasHighlighted = false;
				if(s != null)
					bWasHighlighted = s.m_bHighlighted;

				if(parElement.m_bHighlightSeriesWhenMouseOverTitle &&
					xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom &&
					m_view.m_pnMouseCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseCoord.Y <= m_rectTitleBox.Bottom)
				{
					m_view.m_chart.UserInteraction.MouseElement = parElement;
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = !bWasHighlighted;
					if(s != null)
					{
						// setting this series as highlighted
						s.m_bHighlighted = true;
						if(!bWasHighlighted)
							s.FreeDrawData();
					}
					return true;
				}
				if(s != null)
					s.m_bHighlighted = false;
				
				if(s != null && bWasHighlighted != s.m_bHighlighted)
				{
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = true;
					s.FreeDrawData();
				}
			}
			else if(m_obj is C1::Views.ViewPie3D.PieSlice)
			{
				C1::Views.ViewPie3D.PieSlice s = m_obj as C1::Views.ViewPie3D.PieSlice;
				bool bWasHighlighted = false;
				if(s != null)
					bWasHighlighted = s.m_bHighlighted;

				if(parElement.m_bHighlightSeriesWhenMouseOverTitle &&
					xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom &&
					m_view.m_pnMouseCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseCoord.Y <= m_rectTitleBox.Bottom)
				{
					m_view.m_chart.UserInteraction.MouseElement = parElement;
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = !bWasHighlighted;
					if(s != null)
					{
						// setting this series as highlighted
						s.m_bHighlighted = true;
						// Pie slices are flagged to be redrawn instead of freeing draw data.
						if(!bWasHighlighted)
							s.m_bHighlightStateJustChanged = true;
					}
					return true;
				}
				if(s != null)
					s.m_bHighlighted = false;
				
				if(s != null && bWasHighlighted != s.m_bHighlighted)
				{
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = true;
					s.m_bHighlightStateJustChanged = true;
				}
			}
			else if(m_obj is C1::SeriesRound.SeriesBaseRound)
			{
				C1::SeriesRound.SeriesBaseRound s = m_obj as C1::SeriesRound.SeriesBaseRound;
				bool bWasHighlighted = false;
				if(s != null)
					bWasHighlighted = s.m_bHighlighted;

				if(parElement.m_bHighlightSeriesWhenMouseOverTitle &&
					xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom &&
					m_view.m_pnMouseCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseCoord.Y <= m_rectTitleBox.Bottom)
				{
					m_view.m_chart.UserInteraction.MouseElement = parElement;
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = !bWasHighlighted;
					if(s != null)
					{
						// setting this series as highlighted
						s.m_bHighlighted = true;
						if(!bWasHighlighted)
							s.FreeDrawData(false);
					}
					return true;
				}
				if(s != null)
					s.m_bHighlighted = false;
				
				if(s != null && bWasHighlighted != s.m_bHighlighted)
				{
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = true;
					s.FreeDrawData(false);
				}
			}
			else if(m_obj is C1::SeriesPolar.Sector)
			{
				C1::SeriesPolar.Sector s = m_obj as C1::SeriesPolar.Sector;
				bool bWasHighlighted = false;
				if(s != null)
					bWasHighlighted = s.m_bHighlighted;

				if(parElement.m_bHighlightSeriesWhenMouseOverTitle &&
					xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom && 
					m_view.m_pnMouseCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseCoord.Y <= m_rectTitleBox.Bottom)
				{
					m_view.m_chart.UserInteraction.MouseElement = parElement;
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = !bWasHighlighted;
					if(s != null)
					{
						// setting this series as highlighted
						s.m_bHighlighted = true;
						// Sectors use their own call to drop draw data.
						if(!bWasHighlighted)
							s.SetDrawFreeData();
					}
					return true;
				}
				if(s != null)
					s.m_bHighlighted = false;
				
				if(s != null && bWasHighlighted != s.m_bHighlighted)
				{
					parElement.m_obj = m_obj;
					parElement.m_bNeedRedraw = true;
					s.SetDrawFreeData();
				}
			}

			return false;
		}
		
		/// <summary>
		/// Mouse down on an entry. A click on the object box takes precedence over the title box; a
		/// title click selects the object only when moving from the series title is off.
		/// </summary>
		internal bool OnMouseMouseDown(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase m_view)
		{
			// was click on object box?
			if(xMouse >= m_rectObjectBox.X && xMouse <= m_rectObjectBox.Right && yMouse >= m_rectObjectBox.Y && yMouse <= m_rectObjectBox.Bottom && 
				m_view.m_pnMouseDownCoord.X >= m_rectObjectBox.X && m_view.m_pnMouseDownCoord.X <= m_rectObjectBox.Right && m_view.m_pnMouseDownCoord.Y >= m_rectObjectBox.Y && m_view.m_pnMouseDownCoord.Y <= m_rectObjectBox.Bottom)
			{
				m_view.m_chart.UserInteraction.MouseElement = parElement;
				return true;
			}
			else if(!parElement.m_bMoveFromSeriesTitle &&
				xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom && 
				m_view.m_pnMouseDownCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseDownCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseDownCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseDownCoord.Y <= m_rectTitleBox.Bottom)
			{
				m_view.m_chart.UserInteraction.MouseElement = parElement;
				parElement.m_obj = m_obj;
				return true;
			}
			return false;
		}
		
		internal bool OnMouseMouseDownPie3D(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase m_view)
		{
			// was click on title?
			if(!parElement.m_bMoveFromSeriesTitle &&
				xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom && 
				m_view.m_pnMouseDownCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseDownCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseDownCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseDownCoord.Y <= m_rectTitleBox.Bottom)
			{
				m_view.m_chart.UserInteraction.MouseElement = parElement;
				parElement.m_obj = m_obj;
				return true;
			}
			return false;
		}
		
		internal bool OnMouseMouseDownChartBox(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase m_view)
		{
			// was click on object box?
			if(xMouse >= m_rectObjectBox.X && xMouse <= m_rectObjectBox.Right && yMouse >= m_rectObjectBox.Y && yMouse <= m_rectObjectBox.Bottom && 
				m_view.m_pnMouseDownCoord.X >= m_rectObjectBox.X && m_view.m_pnMouseDownCoord.X <= m_rectObjectBox.Right && m_view.m_pnMouseDownCoord.Y >= m_rectObjectBox.Y && m_view.m_pnMouseDownCoord.Y <= m_rectObjectBox.Bottom)
			{
				// The element that held the mouse before is set back to idle before this legend
				// takes over, so two elements never show hover state at once.
				UserInteractiveObject previousElement = m_view.m_chart.UserInteraction.MouseElement as UserInteractiveObject;
				if(previousElement != null)
					previousElement.m_interactionState = UserInteractiveObject.InteractionState.Idle;
				m_view.m_chart.UserInteraction.MouseElement = parElement;
				// Remembers which entry was pressed, apart from the hover object in m_obj.
				parElement.m_objMouseDown = m_obj;
				parElement.m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
				parElement.m_bNeedRedraw = true;
				return true;
			}
			else if(!parElement.m_bMoveFromSeriesTitle &&
				xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom && 
				m_view.m_pnMouseDownCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseDownCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseDownCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseDownCoord.Y <= m_rectTitleBox.Bottom)
			{
				m_view.m_chart.UserInteraction.MouseElement = parElement;
				parElement.m_obj = m_obj;
				return true;
			}
			return false;
		}
		
		internal bool OnMouseMouseDownPieSlice(int xMouse, int yMouse, LegendBoxBase parElement, ViewBase m_view)
		{
			// was click on title?
			if(!parElement.m_bMoveFromSeriesTitle && xMouse >= m_rectTitleBox.X && xMouse <= m_rectTitleBox.Right && yMouse >= m_rectTitleBox.Y && yMouse <= m_rectTitleBox.Bottom && 
				m_view.m_pnMouseDownCoord.X >= m_rectTitleBox.X && m_view.m_pnMouseDownCoord.X <= m_rectTitleBox.Right && m_view.m_pnMouseDownCoord.Y >= m_rectTitleBox.Y && m_view.m_pnMouseDownCoord.Y <= m_rectTitleBox.Bottom)
			{
				m_view.m_chart.UserInteraction.MouseElement = parElement;
				parElement.m_obj = m_obj;
				return true;
			}
			return false;
		}
		#endregion
	}
}
