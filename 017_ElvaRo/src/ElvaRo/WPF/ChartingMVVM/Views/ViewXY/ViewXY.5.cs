/*
 * Turns a pointer drag into a zoom rectangle for the XY view. It picks the X and Y axes to zoom
 * and shapes the rectangle according to the zoom mode, the aspect-ratio setting and the option
 * that keeps the rectangle inside the graph. UpdateZoomRectangle stores its results in the mtxxc
 * fields, using ClampVerticalRange and the two CalculateRangeAboutZoomOrigin helpers along the
 * way. CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation returns the final pixel bounds,
 * using the mirror helpers and the zooming-axis lookups. The remaining methods reset interaction
 * states around bands and route pointer events to the Y axes, setting the cursor for series drag
 * and drop.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Linq;

using global::ElvaRo.RenderingDefinitions;
using global::ElvaRo.WPF.ChartingMVVM;
using global::ElvaRo.WPF.ChartingMVVM.SeriesXY;
using global::ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// XY graph view. Allows super-fast data visualization in XY graph.
	/// </summary>
	public partial class ViewXY: ElvaRo.WPF.ChartingMVVM.Views.View2D
	{
		/// <summary>
		/// Called with the drag's start and current points. Options fall back to
		/// HorizontalAndVertical, no aspect ratio and no graph limit when m_zoomPanOptions is null.
		/// On normal completion it writes the ordered rectangle to mtxxc.mtwtx/mtwty (X) and
		/// mtxxc.mtydo/mtydp (Y). When a required axis is missing, it calls mtydl and returns early
		/// instead.
		/// </summary>
		private void UpdateZoomRectangle( int startX, int startY, int endX, int endY )
		{
			RectangleZoomMode rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
			ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
			bool limitInsideGraph = false;
			if( m_zoomPanOptions != null )
			{
				rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
				if( m_zoomPanOptions.m_aspectRatio != null )
				{
					aspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
				}
				limitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
			}
			// This block runs only while mtxxc.mtydu is false and sets it to true, so the zooming
			// axes and the start point are captured once per drag rather than on every update.
			if( m_listXAxes != null && m_listYAxes != null && !mtxxc.mtydu )
			{
				mtxxc.mtydw();
				mtxxc.mtydu = true;
				ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = null;
				// In the Layered Y layout, the first zoom-enabled axis is taken. Otherwise the
				// first zoom-enabled axis whose segment contains endY is taken, and axisY stays
				// null if none does.
				for( int i = 0; i < m_listYAxes.Count; i++ )
				{
					if( m_listYAxes[i].m_bZoomingEnabled )
					{
						axisY = m_listYAxes[i];

						if( m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered )
						{
							break;
						}

						float segmentTop;
						float segmentHeight;
						axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );
						if( ( segmentTop <= ( float ) endY ) && ( ( float ) endY <= segmentTop + segmentHeight ) )
						{
							break;
						}
						axisY = null;
					}
				}
				// The X axis comes from GetZoomingAxisX: a visible zoom-enabled axis first, then
				// any zoom-enabled one.
				ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = GetZoomingAxisX();
				mtxxc.mtydq.X = ( double ) startX;
				mtxxc.mtydq.Y = ( double ) startY;
				mtxxc.mtujl = axisX;
				mtxxc.mtyds = axisY;
			}
			mtxxc.mtydv();
			// This chooses mtxxc.mtydt from the drag. A zero-length drag gives mttov. Otherwise
			// the value depends on direction, or in origin modes on whether start and end lie on
			// different sides of the origin.
			if( rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin && mtxxc.mtujl != null )
			{
				if( startX == endX && startY == endY )
				{
					mtxxc.mtydt = ViewXY.yctdm.mttov;
				}
				else
				{
					ElvaRo.WPF.ChartingMVVM.Axes.AxisX originAxisX = mtxxc.mtujl;
					float originCoord = originAxisX.mtyav( originAxisX.m_dZoomOrigin, false, null );
					// The XOR is true when exactly one of the two X values lies left of the origin
					// coordinate, which selects mtydn. For example, with the origin at 300, a
					// start of 250 and an end of 350 give mtydn.
					bool startBeforeOrigin = ( float ) mtxxc.mtydq.X < originCoord;
					bool endBeforeOrigin = ( float ) mtxxc.mtydr.X < originCoord;
					mtxxc.mtydt = ( startBeforeOrigin ^ endBeforeOrigin ) ? ViewXY.yctdm.mtydn : ViewXY.yctdm.mtydm;
				}
			}
			else if( rectangleZoomMode == RectangleZoomMode.Vertical )
			{
				if( startY < endY )
				{
					mtxxc.mtydt = ViewXY.yctdm.mtydm;
				}
				else if( endY < startY )
				{
					mtxxc.mtydt = ViewXY.yctdm.mtydn;
				}
				else
				{
					mtxxc.mtydt = ViewXY.yctdm.mttov;
				}
			}
			else if( rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin )
			{
				if( startX == endX && startY == endY )
				{
					mtxxc.mtydt = ViewXY.yctdm.mttov;
				}
				else
				{
					int originY = startY;
					ElvaRo.WPF.ChartingMVVM.Axes.AxisY originAxisY = mtxxc.mtyds;
					if( originAxisY != null )
					{
						originY = ( int ) originAxisY.mtyav( originAxisY.m_dZoomOrigin );
					}
					// mtydn is chosen only when the drag goes left and the Y origin coordinate is
					// above endY. Any other non-zero drag gives mtydm.
					mtxxc.mtydt = ( ( endX < startX && originY < endY ) ? ViewXY.yctdm.mtydn : ViewXY.yctdm.mtydm );
				}
			}
			else if( startX < endX )
			{
				mtxxc.mtydt = ViewXY.yctdm.mtydm;
			}
			else if( endX < startX )
			{
				mtxxc.mtydt = ViewXY.yctdm.mtydn;
			}
			else
			{
				mtxxc.mtydt = ViewXY.yctdm.mttov;
			}
			// The start and end coordinates pass through ChartTools.mtufh into the min/max fields.
			// The local copies below are then reshaped per mode before being written back.
			ChartTools.mtufh<int>( startX, endX, out mtxxc.mtwtx, out mtxxc.mtwty );
			ChartTools.mtufh<int>( startY, endY, out mtxxc.mtydo, out mtxxc.mtydp );
			int minX = mtxxc.mtwtx;
			int maxX = mtxxc.mtwty;
			int minY = mtxxc.mtydo;
			int maxY = mtxxc.mtydp;
			mtxxc.mtydr.X = ( double ) endX;
			mtxxc.mtydr.Y = ( double ) endY;
			Action action = new Action( this.mtydl );
			// Each mode needs specific axes: Horizontal needs the X axis, Vertical needs the Y
			// axis, and the combined and origin modes need both. Without them, mtydl runs and the
			// rectangle keeps the unshaped values set above.
			switch( rectangleZoomMode )
			{
				case RectangleZoomMode.Horizontal:
					if( mtxxc.mtujl == null )
					{
						action();
						return;
					}
					break;
				case RectangleZoomMode.Vertical:
					if( mtxxc.mtyds == null )
					{
						action();
						return;
					}
					break;
				case RectangleZoomMode.HorizontalAndVertical:
				case RectangleZoomMode.AboutXAxisZoomOrigin:
				case RectangleZoomMode.AboutYAxisZoomOrigin:
				case RectangleZoomMode.AboutXYZoomOrigin:
					if( mtxxc.mtujl == null || mtxxc.mtyds == null )
					{
						action();
						return;
					}
					break;
				default:
					action();
					return;
			}
			if( aspectRatio == ViewAspectRatio.Off )
			{
				switch( rectangleZoomMode )
				{
					case RectangleZoomMode.Horizontal:
						{
							// Horizontal zoom spans the full height between the top and bottom
							// margins, one pixel inside each, so only X comes from the drag.
							minY = m_iMarginTop + 1;
							maxY = mtqcj.mturb - m_iMarginBottom - 1;
							if( limitInsideGraph )
							{
								ChartTools.mtufk<int>( m_iMarginLeft - 1, mtqcj.mturc - m_iMarginRight - 1, ref minX, ref maxX );
							}
							break;
						}
					case RectangleZoomMode.Vertical:
						{
							// Vertical zoom spans the full width between the margins, so only Y
							// comes from the drag.
							minX = m_iMarginLeft - 1;
							maxX = mtqcj.mturc - m_iMarginRight - 1;
							this.ClampVerticalRange( limitInsideGraph, ref minY, ref maxY );
							break;
						}
					case RectangleZoomMode.HorizontalAndVertical:
						{
							if( limitInsideGraph )
							{
								// When dragging upward with the limit on, the rectangle is
								// re-anchored so that its bottom sits at startY while its height
								// is kept.
								if( endY < startY )
								{
									int height = maxY - minY;
									maxY = startY;
									minY = maxY - height;
								}
								ChartTools.mtufk<int>( m_iMarginLeft - 1, mtqcj.mturc - m_iMarginRight - 1, ref minX, ref maxX );
							}
							this.ClampVerticalRange( limitInsideGraph, ref minY, ref maxY );
							break;
						}
					case RectangleZoomMode.AboutXYZoomOrigin:
						// Both origin ranges must succeed. Either one returns false when the zoom
						// origin lies outside its axis range under the limit, and that aborts
						// through mtydl.
						if( !this.CalculateXRangeAboutZoomOrigin( endX, limitInsideGraph, out minX, out maxX ) )
						{
							action();
							return;
						}
						if( !this.CalculateYRangeAboutZoomOrigin( endY, limitInsideGraph, out minY, out maxY ) )
						{
							action();
							return;
						}
						break;
					case RectangleZoomMode.AboutXAxisZoomOrigin:
						if( !this.CalculateXRangeAboutZoomOrigin( endX, limitInsideGraph, out minX, out maxX ) )
						{
							action();
							return;
						}
						this.ClampVerticalRange( limitInsideGraph, ref minY, ref maxY );
						break;
					case RectangleZoomMode.AboutYAxisZoomOrigin:
						if( !this.CalculateYRangeAboutZoomOrigin( endY, limitInsideGraph, out minY, out maxY ) )
						{
							action();
							return;
						}
						if( limitInsideGraph )
						{
							ChartTools.mtufk<int>( m_iMarginLeft - 1, mtqcj.mturc - m_iMarginRight - 1, ref minX, ref maxX );
						}
						break;
					default:
						action();
						return;
				}
			}
			else if( m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < ( ( m_listXAxes != null ) ? m_listXAxes.Count : 0 ) && m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= 0 )
			{
				if( m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < ( ( m_listYAxes != null ) ? m_listYAxes.Count : 0 ) && m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= 0 )
				{
					double firstValueY;
					double secondValueY;
					double secondValueX;
					double firstValueX;
					ElvaRo.WPF.ChartingMVVM.Axes.AxisX resultAxisX = null;
					ElvaRo.WPF.ChartingMVVM.Axes.AxisY resultAxisY = null;
					// The rectangle is taken through axis values by mtyat and back to points by
					// mtyav. The default segment is the whole graph between the margins, replaced
					// by the returned Y axis's segment when there is one.
					this.mtyat( minX, minY, maxX, maxY, out firstValueY, out secondValueY, out firstValueX, out secondValueX, false, out resultAxisX, out resultAxisY );
					float graphTop = m_iMarginTop + 1;
					float graphHeight = mtqcj.mturb - m_iMarginBottom - m_iMarginTop - 2;
					if( resultAxisY != null )
					{
						resultAxisY.GetGraphSegmentTopAndHeight( out graphTop, out graphHeight );
					}
					PointFloat firstPoint = this.mtyav( firstValueX, firstValueY, graphTop, graphHeight, resultAxisX, resultAxisY );
					PointFloat secondPoint = this.mtyav( secondValueX, secondValueY, graphTop, graphHeight, resultAxisX, resultAxisY );
					minX = ( int ) firstPoint.X;
					minY = ( int ) firstPoint.Y;
					maxX = ( int ) secondPoint.X;
					maxY = ( int ) secondPoint.Y;
				}
			}
			mtxxc.mtwtx = minX;
			mtxxc.mtydo = minY;
			mtxxc.mtwty = maxX;
			mtxxc.mtydp = maxY;
		}
		/// <summary>
		/// In the Layered layout, Y is clamped to the graph area only when the limit is on. In any
		/// other layout, it is always clamped to the zooming Y axis's segment. That path reads
		/// mtxxc.mtyds, which callers have already checked is non-null.
		/// </summary>
		private void ClampVerticalRange( bool limitInsideGraph, ref int minY, ref int maxY )
		{
			if( m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered )
			{
				if( limitInsideGraph )
				{
					ChartTools.mtufk<int>( m_iMarginTop + 1, mtqcj.mturb - m_iMarginBottom - 1, ref minY, ref maxY );
					return;
				}
			}
			else
			{
				float segmentTop;
				float segmentHeight;
				mtxxc.mtyds.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );
				ChartTools.mtufk<int>( ( int ) segmentTop, ( int ) ( segmentTop + segmentHeight ), ref minY, ref maxY );
			}
		}
		/// <summary>
		/// The X range is made symmetric about the axis zoom origin, using the distance from the
		/// origin to the axis value at endX. It returns false with zero outputs when there is no
		/// zooming X axis, or when the limit is on and the origin lies outside the axis minimum and
		/// maximum.
		/// </summary>
		private bool CalculateXRangeAboutZoomOrigin( int endX, bool limitInsideGraph, out int minX, out int maxX )
		{
			ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = mtxxc.mtujl;
			if( axisX == null )
			{
				minX = ( maxX = 0 );
				return false;
			}
			double value;
			axisX.muddw( endX, out value, false );
			double halfRange = Math.Abs( value - axisX.m_dZoomOrigin );
			if( limitInsideGraph )
			{
				if( axisX.m_dZoomOrigin < axisX.m_dMinimum || axisX.m_dMaximum < axisX.m_dZoomOrigin )
				{
					minX = ( maxX = 0 );
					return false;
				}
				// With the limit on, the half range shrinks until both ends fit inside the axis.
				// For example, with an origin of 10, an end value of 16 and an axis range of
				// 0..14, the half range of 6 becomes 4, giving 6..14.
				if( axisX.m_dZoomOrigin - halfRange < axisX.m_dMinimum )
				{
					halfRange = axisX.m_dZoomOrigin - axisX.m_dMinimum;
				}
				if( axisX.m_dMaximum < axisX.m_dZoomOrigin + halfRange )
				{
					halfRange = axisX.m_dMaximum - axisX.m_dZoomOrigin;
				}
			}
			minX = ( int ) axisX.mtyav( axisX.m_dZoomOrigin - halfRange, false, null );
			maxX = ( int ) axisX.mtyav( axisX.m_dZoomOrigin + halfRange, false, null );
			ChartTools.mtufh<int>( minX, maxX, out minX, out maxX );
			return true;
		}
		/// <summary>
		/// Callers reach this only after confirming that mtxxc.mtyds is non-null, because the axis
		/// is used without a check. The half range is the absolute distance from the zoom origin to
		/// the axis value at endY.
		/// </summary>
		private bool CalculateYRangeAboutZoomOrigin( int endY, bool limitInsideGraph, out int minY, out int maxY )
		{
			ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = mtxxc.mtyds;
			double value;
			axisY.muddw( ( float ) endY, out value );
			double halfRange = value - axisY.m_dZoomOrigin;
			if( halfRange < 0.0 )
			{
				halfRange = -halfRange;
			}
			double rangeMin = axisY.m_dMinimum;
			double rangeMax = axisY.m_dMaximum;
			// Bounding applies in the Layered layout only with the limit on, and always in other
			// layouts. When m_axisLayout is null, the unbounded branch below is used.
			if( ( m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered && limitInsideGraph ) || ( m_axisLayout != null && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered ) )
			{
				if( axisY.m_dZoomOrigin < axisY.m_dMinimum || axisY.m_dMaximum < axisY.m_dZoomOrigin )
				{
					minY = ( maxY = 0 );
					return false;
				}
				halfRange = axisY.m_dZoomOrigin - value;
				if( halfRange < 0.0 )
				{
					halfRange = -halfRange;
				}
				// Bounding first fits the minimum, then the maximum, keeping the range symmetric.
				// For example, with an origin of 5, an axis range of 0..8 and an end value of 12,
				// the half range of 7 gives 0..10 first, then 2..8.
				if( axisY.m_dZoomOrigin - halfRange < axisY.m_dMinimum )
				{
					rangeMin = axisY.m_dMinimum;
					rangeMax = axisY.m_dZoomOrigin + ( axisY.m_dZoomOrigin - axisY.m_dMinimum );
				}
				else
				{
					rangeMin = axisY.m_dZoomOrigin - halfRange;
					rangeMax = axisY.m_dZoomOrigin + halfRange;
				}
				if( axisY.m_dMaximum < rangeMax )
				{
					rangeMax = axisY.m_dMaximum;
					rangeMin = axisY.m_dZoomOrigin - ( rangeMax - axisY.m_dZoomOrigin );
				}
			}
			else
			{
				rangeMin = axisY.m_dZoomOrigin - halfRange;
				rangeMax = axisY.m_dZoomOrigin + halfRange;
			}
			minY = ( int ) axisY.mtyav( rangeMin );
			maxY = ( int ) axisY.mtyav( rangeMax );
			ChartTools.mtufh<int>( minY, maxY, out minY, out maxY );
			return true;
		}
		/// <summary>
		/// The rectangle edges are widened or heightened to match the ratio of the graph area's
		/// width to its height. This does nothing when the aspect ratio is absent or Off.
		/// </summary>
		private void ApplyAspectRatioToZoomRectangle( int startX, int startY, int endX, int endY, ref int left, ref int right, ref int top, ref int bottom )
		{
			if( m_zoomPanOptions == null || m_zoomPanOptions.m_aspectRatio == null || m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off )
			{
				return;
			}
			double graphWidth = ( double ) ( mtqcj.mturc - m_iMarginLeft - m_iMarginRight - 2 );
			double graphHeight = ( double ) ( mtqcj.mturb - m_iMarginTop - m_iMarginBottom - 2 );
			// The configured axis indices are used here without a range check, so they must be
			// valid for both axis lists.
			ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
			ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];
			double ratio = graphWidth / graphHeight;
			double width = ( double ) ( right - left );
			double height = ( double ) ( bottom - top );
			// Only one side grows, and neither side shrinks. For example, with an 800×400 graph
			// (ratio 2) and a 100×100 drag, the width becomes 200 and the height stays 100.
			if( width < height * ratio )
			{
				width = height * ratio;
			}
			else
			{
				height = width / ratio;
			}
			// With the limit on, a rectangle larger than the graph is scaled down in proportion,
			// so the ratio survives.
			if( m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph )
			{
				if( graphWidth < width )
				{
					double scale = graphWidth / width;
					width = graphWidth;
					height *= scale;
				}
				if( graphHeight < height )
				{
					double scale = graphHeight / height;
					height = graphHeight;
					width *= scale;
				}
			}
			// About-origin zoom centres the rectangle on the start point. Otherwise it grows from
			// the start point in the direction of the drag.
			if( m_zoomPanOptions.m_bRectangleZoomAboutOrigin )
			{
				left = startX - ( int ) ( width / 2.0 );
				right = left + ( int ) width;
				top = startY - ( int ) ( height / 2.0 );
				bottom = top + ( int ) height;
			}
			else
			{
				if( startX < endX )
				{
					left = startX;
					right = left + ( int ) width;
				}
				else
				{
					left = startX - ( int ) width;
					right = startX;
				}
				if( startY < endY )
				{
					top = startY;
					bottom = top + ( int ) height;
				}
				else
				{
					bottom = startY;
					top = bottom - ( int ) height;
				}
			}
			if( !m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph )
			{
				return;
			}
			// With the limit on and about-origin zoom, each edge that leaves the graph is pulled
			// in, and the opposite edge is mirrored around the start point. The other axis is then
			// recomputed through the ratio. The checks run in order: left, right, top, bottom.
			if( ZoomPanOptions.m_bRectangleZoomAboutOrigin )
			{
				if( left < m_iMarginLeft - 1 )
				{
					left = m_iMarginLeft - 1;
					int halfWidth = startX - left;
					right = startX + halfWidth;
					int halfHeight = ( int ) ( ( double ) halfWidth / ratio );
					top = startY - halfHeight;
					bottom = startY + halfHeight;
				}
				if( mtqcj.mturc - m_iMarginRight - 1 < right )
				{
					right = mtqcj.mturc - m_iMarginRight - 1;
					int halfWidth = right - startX;
					left = startX - halfWidth;
					int halfHeight = ( int ) ( ( double ) halfWidth / ratio );
					top = startY - halfHeight;
					bottom = startY + halfHeight;
				}
				if( top < m_iMarginTop + 1 )
				{
					top = m_iMarginTop + 1;
					int halfHeight = startY - top;
					bottom = startY + halfHeight;
					int halfWidth = ( int ) ( ( double ) halfHeight * ratio );
					left = startX - halfWidth;
					right = startX + halfWidth;
				}
				if( mtqcj.mturb - m_iMarginBottom - 1 < bottom )
				{
					bottom = mtqcj.mturb - m_iMarginBottom - 1;
					int halfHeight = bottom - startY;
					top = startY - halfHeight;
					int halfWidth = ( int ) ( ( double ) halfHeight * ratio );
					left = startX - halfWidth;
					right = startX + halfWidth;
					return;
				}
			}
			else
			{
				// Without about-origin zoom, each clamp keeps the start point as the anchor. The
				// other dimension is then rebuilt from the ratio in the direction of the drag.
				if( left < m_iMarginLeft - 1 )
				{
					left = m_iMarginLeft - 1;
					right = startX;
					width = ( double ) ( right - left );
					if( endY < startY )
					{
						bottom = startY;
						top = bottom - ( int ) ( width / ratio );
						height = ( double ) ( bottom - top );
					}
					else
					{
						top = startY;
						bottom = top + ( int ) ( width / ratio );
						height = ( double ) ( bottom - top );
					}
				}
				if( top < m_iMarginTop + 1 )
				{
					top = m_iMarginTop + 1;
					if( endY < startY )
					{
						bottom = startY;
					}
					else
					{
						bottom = endY;
					}
					height = ( double ) ( bottom - top );
					if( endX < startX )
					{
						right = startX;
						left = right - ( int ) ( height * ratio );
						width = ( double ) ( right - left );
					}
					else
					{
						left = startX;
						right = left + ( int ) ( height * ratio );
						width = ( double ) ( right - left );
					}
				}
				if( mtqcj.mturc - m_iMarginRight - 1 < right )
				{
					right = mtqcj.mturc - m_iMarginRight - 1;
					left = startX;
					width = ( double ) ( right - left );
					if( endY < startY )
					{
						bottom = startY;
						top = ( int ) ( ( double ) bottom - width / ratio );
					}
					else
					{
						top = startY;
						bottom = ( int ) ( ( double ) top + width / ratio );
					}
					height = ( double ) ( bottom - top );
				}
				if( mtqcj.mturb - m_iMarginBottom - 1 < bottom )
				{
					bottom = mtqcj.mturb - m_iMarginBottom - 1;
					if( startY < endY )
					{
						top = startY;
					}
					else
					{
						top = endY;
					}
					height = ( double ) ( bottom - top );
					if( startX < endX )
					{
						left = startX;
						right = ( int ) ( ( double ) left + height * ratio );
						return;
					}
					right = startX;
					left = ( int ) ( ( double ) right - height * ratio );
				}
			}
		}
		/// <summary>
		/// Gives the final pixel bounds for the zoom mode. m_zoomPanOptions and m_axisLayout must
		/// be non-null, since both are read without checks. It returns true only in
		/// HorizontalAndVertical or Horizontal mode when stopX is at or left of startX. Every other
		/// case returns false.
		/// </summary>
		protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation( int startX, int stopX, int startY, int stopY, out int minX, out int maxX, out int minY, out int maxY )
		{
			bool result = false;
			int graphMinY = m_iMarginTop + 1;
			int graphMaxY = mtqcj.mturb - m_iMarginBottom - 1;
			int graphMinX = m_iMarginLeft + 1;
			int graphMaxX = mtqcj.mturc - m_iMarginRight - 1;
			ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = null;
			if( m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical )
			{
				ChartTools.mtufh<int>( startX, stopX, out minX, out maxX );
				result = ( stopX <= startX );
				ChartTools.mtufh<int>( startY, stopY, out minY, out maxY );
				axisY = this.GetZoomingAxisYAt( startY );
			}
			else if( m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal )
			{
				ChartTools.mtufh<int>( startX, stopX, out minX, out maxX );
				result = ( stopX <= startX );
				// Horizontal mode ignores the Y drag and covers the full height from the top
				// margin.
				minY = m_iMarginTop;
				maxY = mtqcj.mturb - m_iMarginBottom - 1;
			}
			else if( m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical )
			{
				ChartTools.mtufh<int>( startY, stopY, out minY, out maxY );
				axisY = this.GetZoomingAxisYAt( startY );
				// In Vertical mode without a zooming Y axis at startY, maxY is set equal to minY,
				// which collapses the height to zero.
				if( axisY == null )
				{
					maxY = minY;
				}
				minX = m_iMarginLeft;
				maxX = mtqcj.mturc - m_iMarginRight - 1;
			}
			else if( m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin )
			{
				this.MirrorXAboutZoomOrigin( startX, stopX, out minX, out maxX );
				this.MirrorYAboutZoomOrigin( startY, stopY, out minY, out maxY, out axisY );
			}
			else if( m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin )
			{
				this.MirrorXAboutZoomOrigin( startX, stopX, out minX, out maxX );
				ChartTools.mtufh<int>( startY, stopY, out minY, out maxY );
			}
			else if( m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin )
			{
				this.MirrorYAboutZoomOrigin( startY, stopY, out minY, out maxY, out axisY );
				ChartTools.mtufh<int>( startX, stopX, out minX, out maxX );
			}
			else
			{
				ChartTools.mtufh<int>( startX, stopX, out minX, out maxX );
				ChartTools.mtufh<int>( startY, stopY, out minY, out maxY );
			}
			// Outside the Layered layout, Y is trimmed to the segment of the Y axis found at
			// startY.
			if( m_axisLayout.m_YAxesLayout != YAxesLayout.Layered && axisY != null )
			{
				float segmentTop;
				float segmentHeight;
				axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );
				if( ( float ) minY < segmentTop )
				{
					minY = ( int ) segmentTop;
				}
				if( segmentTop + segmentHeight < ( float ) maxY )
				{
					maxY = ( int ) ( segmentTop + segmentHeight );
				}
			}
			// The limit clamps each bound to the graph area, one pixel inside the margins.
			if( m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph )
			{
				if( minX < graphMinX )
				{
					minX = graphMinX;
				}
				if( graphMaxX < maxX )
				{
					maxX = graphMaxX;
				}
				if( minY < graphMinY )
				{
					minY = graphMinY;
				}
				if( graphMaxY < maxY )
				{
					maxY = graphMaxY;
				}
			}
			return result;
		}
		/// <summary>
		/// The X bounds mirror stopX around the zoom origin's coordinate, so startX is not used
		/// when an axis exists. For example, with the origin at 300 and a stop of 250, the bounds
		/// are 250..350. With a stop of 400, they swap to 200..400.
		/// </summary>
		private void MirrorXAboutZoomOrigin( int startX, int stopX, out int minX, out int maxX )
		{
			ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = this.GetZoomingAxisX();
			if( axisX != null )
			{
				int originX = ( int ) axisX.ValueToCoord( axisX.m_dZoomOrigin, true );
				minX = stopX;
				int distance = originX - minX;
				maxX = originX + distance;
				if( maxX < minX )
				{
					int swap = maxX;
					maxX = minX;
					minX = swap;
					return;
				}
			}
			else
			{
				ChartTools.mtufh<int>( startX, stopX, out minX, out maxX );
			}
		}
		/// <summary>
		/// The Y counterpart uses the zooming axis at startY and also returns that axis. Without
		/// one, it falls back to the plain start and stop values.
		/// </summary>
		private void MirrorYAboutZoomOrigin( int startY, int stopY, out int minY, out int maxY, out ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY )
		{
			axisY = this.GetZoomingAxisYAt( startY );
			if( axisY != null )
			{
				int originY = ( int ) axisY.mtyav( axisY.m_dZoomOrigin );
				minY = stopY;
				int distance = originY - minY;
				maxY = originY + distance;
				if( maxY < minY )
				{
					int swap = maxY;
					maxY = minY;
					minY = swap;
					return;
				}
			}
			else
			{
				ChartTools.mtufh<int>( startY, stopY, out minY, out maxY );
			}
		}
		/// <summary>
		/// Returns the first zoom-enabled X axis that is visible, otherwise the first zoom-enabled
		/// one, or null when there is none or the list is null.
		/// </summary>
		private ElvaRo.WPF.ChartingMVVM.Axes.AxisX GetZoomingAxisX()
		{
			ElvaRo.WPF.ChartingMVVM.Axes.AxisX firstZoomingAxis = null;
			if( m_listXAxes != null )
			{
				foreach( ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in m_listXAxes )
				{
					if( axisX.m_bZoomingEnabled )
					{
						if( axisX.m_bVisible )
						{
							return axisX;
						}
						if( firstZoomingAxis == null )
						{
							firstZoomingAxis = axisX;
						}
					}
				}
			}
			return firstZoomingAxis;
		}
		/// <summary>
		/// In the Layered layout, this works like GetZoomingAxisX. In other layouts, it returns the
		/// first zoom-enabled axis whose segment contains y, regardless of visibility, and null if
		/// none does, because the fallback is never set there.
		/// </summary>
		private ElvaRo.WPF.ChartingMVVM.Axes.AxisY GetZoomingAxisYAt( int y )
		{
			ElvaRo.WPF.ChartingMVVM.Axes.AxisY firstZoomingAxis = null;
			if( m_listYAxes != null )
			{
				foreach( ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in m_listYAxes )
				{
					if( axisY.m_bZoomingEnabled )
					{
						if( m_axisLayout.m_YAxesLayout == YAxesLayout.Layered )
						{
							if( axisY.m_bVisible )
							{
								return axisY;
							}
							if( firstZoomingAxis == null )
							{
								firstZoomingAxis = axisY;
							}
						}
						else
						{
							float segmentTop;
							float segmentHeight;
							axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );
							if( segmentTop <= ( float ) y && ( float ) y <= segmentTop + segmentHeight )
							{
								return axisY;
							}
						}
					}
				}
			}
			return firstZoomingAxis;
		}
		/// <summary>
		/// The index comes from series.m_iLegendBoxIndex, which must therefore be within the legend
		/// box list. Nothing happens when the list is null or empty.
		/// </summary>
		private void UpdateLegendBoxForSeries( bool state, ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series )
		{
			if( series != null && m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count )
			{
				m_listLegendBoxes[ series.m_iLegendBoxIndex ].mtxtk( state, series );
			}
		}
		/// <summary>
		/// The point is kept strictly inside the graph area, one pixel inside each margin. Each
		/// flag reports which side caused a clamp. Left and top are checked first, then right and
		/// bottom.
		/// </summary>
		private void ClampToGraphArea( ref int x, ref int y, out bool clampedLeft, out bool clampedRight, out bool clampedTop, out bool clampedBottom )
		{
			clampedLeft = ( clampedRight = ( clampedTop = ( clampedBottom = false ) ) );
			if( x < m_iMarginLeft + 1 )
			{
				x = m_iMarginLeft + 1;
				clampedLeft = true;
			}
			if( y < m_iMarginTop + 1 )
			{
				y = m_iMarginTop + 1;
				clampedTop = true;
			}
			int graphRight = mtqcj.mturc - m_iMarginRight;
			int graphBottom = mtqcj.mturb - m_iMarginBottom;
			if( graphRight - 1 < x )
			{
				x = graphRight - 1;
				clampedRight = true;
			}
			if( graphBottom - 1 < y )
			{
				y = graphBottom - 1;
				clampedBottom = true;
			}
		}
		/// <summary>
		/// The band takes over mtxni.mtsbb when nothing is active, when the band is resizing, or
		/// when its mtzoh flag is set. A previously active series is queued so that it is reset
		/// with the others.
		/// </summary>
		private void ActivateBand( List<ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> seriesList, ElvaRo.WPF.ChartingMVVM.SeriesXY.Band band, ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series, UserInteractiveObject.InteractionState state )
		{
			if( mtxni.mtsbb == null || band.mtwlw == UserInteractiveObject.InteractionState.Resize || band.mtzoh )
			{
				if( mtxni.mtsbb != band && mtxni.mtsbb is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY && !seriesList.Contains( mtxni.mtsbb as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY ) )
				{
					seriesList.Add( mtxni.mtsbb as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY );
				}
				mtxni.mtsbb = band;
			}
			// Every listed series except mtxnj goes to idle, and bands also have mtzoh cleared, so
			// that only the newly active object keeps its state.
			foreach( ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY seriesBaseXY in seriesList )
			{
				if( seriesBaseXY != mtxnj )
				{
					ViewBase.SetInteractiveObjectToIdle( seriesBaseXY );
					if( seriesBaseXY is ElvaRo.WPF.ChartingMVVM.SeriesXY.Band )
					{
						( seriesBaseXY as ElvaRo.WPF.ChartingMVVM.SeriesXY.Band ).mtzoh = false;
					}
				}
			}
			// The passed series is reset unless it is the band or mtxnj. If its mtwlx is not Idle
			// afterwards, it takes the requested state.
			if( series != band && series != mtxnj )
			{
				ViewBase.SetInteractiveObjectToIdle( series );
				if( series.mtwlx != UserInteractiveObject.InteractionState.Idle )
				{
					series.mtwlx = state;
				}
			}
		}
		/// <summary>
		/// Each Y axis receives the event, except mtxnj while it is idle. It returns false when
		/// mtqcj is null. Otherwise it returns true when an axis becomes active or a drop is
		/// allowed.
		/// </summary>
		private bool HandleYAxesUserInteraction( UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, bool handled )
		{
			if( mtqcj == null )
			{
				return false;
			}
			bool result = false;
			bool dropAllowed = false;
			bool dragInProgress = false;
			if( m_listYAxes != null )
			{
				foreach( ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in m_listYAxes )
				{
					if( mtxnj != axisY || axisY.mtwlw != UserInteractiveObject.InteractionState.Idle )
					{
						axisY.muegv( args, eventType, jjkro.mttmw, true, handled, false );
						// While a series is being dragged, each axis is checked as a drop target.
						// A single accepting axis is enough for dropAllowed, which takes
						// precedence over dragInProgress below.
						if( mtxni.mtsbb is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY )
						{
							ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY seriesBaseXY = mtxni.mtsbb as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY;
							if( seriesBaseXY.mtwlw == UserInteractiveObject.InteractionState.Drag )
							{
								// An axis accepts a drop only if drag-and-drop is allowed, its
								// mudfw equals mudhk, and it is not the series' own mtwmw axis.
								if( axisY.m_bAllowSeriesDragDrop && axisY.mudfw == ElvaRo.WPF.ChartingMVVM.Axes.AxisXYBase.peyju.mudhk && axisY != seriesBaseXY.mtwmw )
								{
									dropAllowed = true;
								}
								else
								{
									dragInProgress = true;
								}
							}
						}
						// A non-idle axis becomes mtxni.mtsbb, so later axes in the loop no longer
						// see the dragged series there. The last active axis wins.
						if( axisY.mtwlw != UserInteractiveObject.InteractionState.Idle )
						{
							mtxni.mtsbb = axisY;
							result = true;
							if( axisY.mucpz != UserInteractiveObject.InteractionState.Idle || axisY.mtwlw == UserInteractiveObject.InteractionState.Drag )
							{
								if( m_map != null )
								{
									m_map.mublj = true;
								}
							}
						}
					}
				}
			}
			if( dropAllowed )
			{
				this.SetChartCursor( MouseCursors.Hand );
				result = true;
			}
			else if( dragInProgress )
			{
				// Without a drop target, the cursor depends on the dragged object. Constant lines
				// get HSplit and bands their own cursor, but only when the pointer is over mtqcj.
				ElvaRo.RenderingDefinitions.Double2 position = mtqcj.mtutn;
				int x = ( int ) position.X;
				int y = ( int ) position.Y;
				if( mtxni.mtsbb is ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine )
				{
					if( mtqcj.IsPositionOver( x, y ) )
					{
						this.SetChartCursor( MouseCursors.HSplit );
					}
				}
				else if( mtxni.mtsbb is ElvaRo.WPF.ChartingMVVM.SeriesXY.Band )
				{
					if( mtqcj.IsPositionOver( x, y ) )
					{
						( mtxni.mtsbb as ElvaRo.WPF.ChartingMVVM.SeriesXY.Band ).SetProperCursor();
					}
				}
				else
				{
					// Other dragged objects show the No cursor, unless it is already set. A series
					// shows it only when its dragging is disabled.
					UserInteractiveObject userInteractiveObject = mtxni.mtsbb as UserInteractiveObject;
					if( userInteractiveObject != null && userInteractiveObject.mtwlw == UserInteractiveObject.InteractionState.Drag )
					{
						if( mtqcj.Cursor != MouseCursors.No )
						{
							if( userInteractiveObject is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY )
							{
								if( ( userInteractiveObject as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY ).m_bDisableDragging )
								{
									this.SetChartCursor( MouseCursors.No );
								}
							}
							else
							{
								this.SetChartCursor( MouseCursors.No );
							}
						}
					}
				}
			}
			return result;
		}
	}
}
