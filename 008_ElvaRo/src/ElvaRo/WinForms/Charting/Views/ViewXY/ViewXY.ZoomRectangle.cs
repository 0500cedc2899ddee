/*
 * Builds and adjusts the pixel rectangle of a rectangle-zoom drag in an XY view, and routes
 * pointer interaction to bands and Y axes. UpdateZoomRectangle takes the press point and the
 * current point. While m_zoomingInfo.IsActive is false, it clears that shared state and picks the
 * zooming axes. On every call it then sets Operation, EndPoint and the bounds for the
 * RectangleZoomMode in m_zoomPanOptions. It uses helpers that mirror a range about an axis's
 * m_dZoomOrigin or fit it to an axis segment or the margins.
 * CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation derives a rectangle from a start and
 * a stop point by the same modes, and ApplyAspectRatioToZoomRectangle sizes a rectangle to the
 * plot-area ratio.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Called with the press point (startX, startY) and the current pointer point. The axes and
		/// StartPoint are fixed only while no zoom is active; later calls recompute Operation,
		/// EndPoint and MinX..MaxY only, so both the stored start and the startX argument are read
		/// below.
		/// </summary>
		private void UpdateZoomRectangle(int startX, int startY, int currentX, int currentY)
		{
			// Defaults when m_zoomPanOptions is null: both directions, no aspect ratio and no
			// limiting to the plot area.
			RectangleZoomMode rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
			ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
			bool rectangleZoomLimitInsideGraph = false;
			if (m_zoomPanOptions != null)
			{
				rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
				if (m_zoomPanOptions.m_aspectRatio != null)
				{
					aspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
				}
				rectangleZoomLimitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
			}
			// Runs only while no zoom is active, so the axes are chosen once per drag; with either
			// axis list null this block is skipped, and m_zoomingInfo is neither cleared nor
			// marked active.
			if (m_listXAxes != null && m_listYAxes != null && !m_zoomingInfo.IsActive)
			{
				m_zoomingInfo.Clear();
				m_zoomingInfo.IsActive = true;
				AxisY axisY = null;
				// Picks the first zooming-enabled Y axis. In a Layered layout that axis is taken
				// at once; otherwise it is the first one whose segment contains currentY, ends
				// included. With segment top 50 and height 200, currentY 250 matches and 251 does
				// not.
				for (int i = 0; i < m_listYAxes.Count; i++)
				{
					if (m_listYAxes[i].m_bZoomingEnabled)
					{
						axisY = m_listYAxes[i];
						if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
						{
							break;
						}
						axisY.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
						if (segmentTop <= currentY && currentY <= segmentTop + segmentHeight)
						{
							break;
						}
						// Reset so that, when no segment contains the pointer, the loop ends with
						// null rather than the last enabled axis.
						axisY = null;
					}
				}
				AxisX zoomRectXAxis = GetZoomingXAxis();
				m_zoomingInfo.StartPoint.X = startX;
				m_zoomingInfo.StartPoint.Y = startY;
				m_zoomingInfo.XAxis = zoomRectXAxis;
				m_zoomingInfo.YAxis = axisY;
			}
			m_zoomingInfo.ResetBounds();
			int num;
			int num2;
			int num3;
			int num4;
			// In AboutXYZoomOrigin mode, the drag zooms out when its start and current point lie
			// on opposite sides of the X origin's pixel. With the origin at 300, start 250 and
			// current 350 give ZoomingOut, while start 250 and current 280 give ZoomingIn. Without
			// an X axis, this mode falls through to the horizontal rule at the end of the chain.
			if (rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin && m_zoomingInfo.XAxis != null)
			{
				if (startX == currentX && startY == currentY)
				{
					m_zoomingInfo.Operation = ZoomState.Idle;
				}
				else
				{
					AxisX axisX = m_zoomingInfo.XAxis;
					float num5 = axisX.xqrne(axisX.m_dZoomOrigin);
					bool flag = m_zoomingInfo.StartPoint.X < num5;
					// EndPoint is overwritten with the current point only further down, so the
					// current point itself is compared with the origin.
					bool flag2 = currentX < num5;
					m_zoomingInfo.Operation = ((flag ^ flag2) ? ZoomState.ZoomingOut : ZoomState.ZoomingIn);
				}
			}
			else if (rectangleZoomMode == RectangleZoomMode.Vertical)
			{
				// Vertical mode: a downward drag (larger Y) zooms in, an upward one zooms out, and
				// no vertical motion is idle.
				if (startY < currentY)
				{
					m_zoomingInfo.Operation = ZoomState.ZoomingIn;
				}
				else if (currentY < startY)
				{
					m_zoomingInfo.Operation = ZoomState.ZoomingOut;
				}
				else
				{
					m_zoomingInfo.Operation = ZoomState.Idle;
				}
			}
			else if (rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
			{
				if (startX == currentX && startY == currentY)
				{
					m_zoomingInfo.Operation = ZoomState.Idle;
				}
				else
				{
					// The origin pixel falls back to startY when there is no Y axis. Zooming out
					// needs both a leftward drag and a current point below that pixel: start
					// (400,100), current (350,250) and origin 200 give ZoomingOut. Any rightward
					// drag zooms in.
					int num6 = startY;
					AxisY axisY2 = m_zoomingInfo.YAxis;
					if (axisY2 != null)
					{
						num6 = (int)axisY2.faozf(axisY2.m_dZoomOrigin);
					}
					m_zoomingInfo.Operation = ((currentX < startX && num6 < currentY) ? ZoomState.ZoomingOut : ZoomState.ZoomingIn);
				}
			}
			else if (startX < currentX)
			{
				m_zoomingInfo.Operation = ZoomState.ZoomingIn;
			}
			else if (currentX < startX)
			{
				m_zoomingInfo.Operation = ZoomState.ZoomingOut;
			}
			else
			{
				m_zoomingInfo.Operation = ZoomState.Idle;
			}
			// The raw drag is normalised into MinX..MaxY. num, num2, num3 and num4 are working
			// copies of left, right, top and bottom; the mode adjustments below change them before
			// they are written back.
			ChartTools.GetMinAndMaxFromValues(startX, currentX, out m_zoomingInfo.MinX, out m_zoomingInfo.MaxX);
			ChartTools.GetMinAndMaxFromValues(startY, currentY, out m_zoomingInfo.MinY, out m_zoomingInfo.MaxY);
			num = m_zoomingInfo.MinX;
			num2 = m_zoomingInfo.MaxX;
			num3 = m_zoomingInfo.MinY;
			num4 = m_zoomingInfo.MaxY;
			m_zoomingInfo.EndPoint.X = currentX;
			m_zoomingInfo.EndPoint.Y = currentY;
			Action action = ResetTrackingState;
			// A mode whose needed axis is missing calls ResetTrackingState and returns, leaving the rectangle
			// as GetMinAndMaxFromValues gave it above. Past this switch wkgmz is non-null wherever
			// FitZoomRectangleVertically or GetYRangeAboutZoomOrigin is called.
			switch (rectangleZoomMode)
			{
			case RectangleZoomMode.AboutXAxisZoomOrigin:
			case RectangleZoomMode.AboutYAxisZoomOrigin:
			case RectangleZoomMode.AboutXYZoomOrigin:
				if (m_zoomingInfo.XAxis == null || m_zoomingInfo.YAxis == null)
				{
					action();
					return;
				}
				break;
			case RectangleZoomMode.HorizontalAndVertical:
				if (m_zoomingInfo.XAxis == null || m_zoomingInfo.YAxis == null)
				{
					action();
					return;
				}
				break;
			case RectangleZoomMode.Horizontal:
				if (m_zoomingInfo.XAxis == null)
				{
					action();
					return;
				}
				break;
			case RectangleZoomMode.Vertical:
				if (m_zoomingInfo.YAxis == null)
				{
					action();
					return;
				}
				break;
			// Any mode not listed above also resets tracking, whatever axes were found.
			default:
				action();
				return;
			}
			switch (aspectRatio)
			{
			case ViewAspectRatio.Off:
			{
				switch (rectangleZoomMode)
				{
				// The X span is mirrored about the X origin from currentX, while the Y span stays
				// the drag's and is fitted vertically. A false return ends tracking.
				case RectangleZoomMode.AboutXAxisZoomOrigin:
					if (GetXRangeAboutZoomOrigin(currentX, rectangleZoomLimitInsideGraph, out num, out num2))
					{
						FitZoomRectangleVertically(rectangleZoomLimitInsideGraph, ref num3, ref num4);
					}
					else
					{
						action();
						return;
					}
					break;
				// The Y span is mirrored about the Y origin from currentY. The X span stays the
				// drag's and is bounded to the columns m_iMarginLeft - 1 to lmtct - m_iMarginRight
				// - 1 only when limiting.
				case RectangleZoomMode.AboutYAxisZoomOrigin:
					if (GetYRangeAboutZoomOrigin(currentY, rectangleZoomLimitInsideGraph, out num3, out num4))
					{
						if (rectangleZoomLimitInsideGraph)
						{
							ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_Chart.lmtct - m_iMarginRight - 1, ref num, ref num2);
						}
					}
					else
					{
						action();
						return;
					}
					break;
				// Horizontal mode ignores the drag's Y and spans all rows between the top and
				// bottom margins.
				case RectangleZoomMode.Horizontal:
					num3 = m_iMarginTop + 1;
					num4 = m_Chart.lmtcs - m_iMarginBottom - 1;
					if (rectangleZoomLimitInsideGraph)
					{
						ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_Chart.lmtct - m_iMarginRight - 1, ref num, ref num2);
					}
					break;
				// Vertical mode ignores the drag's X, spans all columns between the margins, then
				// fits Y.
				case RectangleZoomMode.Vertical:
					num = m_iMarginLeft - 1;
					num2 = m_Chart.lmtct - m_iMarginRight - 1;
					FitZoomRectangleVertically(rectangleZoomLimitInsideGraph, ref num3, ref num4);
					break;
				// Both spans are mirrored about their origins; a failure of either one ends
				// tracking.
				case RectangleZoomMode.AboutXYZoomOrigin:
					if (GetXRangeAboutZoomOrigin(currentX, rectangleZoomLimitInsideGraph, out num, out num2))
					{
						if (GetYRangeAboutZoomOrigin(currentY, rectangleZoomLimitInsideGraph, out num3, out num4))
						{
							break;
						}
						action();
						return;
					}
					else
					{
						action();
						return;
					}
				case RectangleZoomMode.HorizontalAndVertical:
					if (rectangleZoomLimitInsideGraph)
					{
						if (currentY < startY)
						{
							int num6 = num4 - num3;
							num4 = startY;
							num3 = num4 - num6;
						}
						ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_Chart.lmtct - m_iMarginRight - 1, ref num, ref num2);
					}
					// The vertical fit runs whether or not limiting is on;
					// FitZoomRectangleVertically decides what bounds apply.
					FitZoomRectangleVertically(rectangleZoomLimitInsideGraph, ref num3, ref num4);
					break;
				default:
					action();
					return;
				}
				break;
			}
			default:
				// This branch is reached only when aspectRatio is not Off, which needs both
				// m_zoomPanOptions and m_aspectRatio to be non-null. The per-mode adjustments
				// above are not applied here, and out-of-range axis indexes leave the GetMinAndMaxFromValues
				// rectangle as it is.
				if (m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= ((m_listXAxes != null) ? m_listXAxes.Count : 0) || m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < 0 || m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= ((m_listYAxes != null) ? m_listYAxes.Count : 0) || m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < 0)
				{
					break;
				}
				// Corners go to axis values through CalculateAspectRatio and back to pixels through LocationToValueCoord.
				// Without a read-only Y axis the whole plot height is used: height 400, top margin
				// 20 and bottom margin 30 give top 21 and height 348.
				CalculateAspectRatio(num, num3, num2, num4, out var minX, out var maxX, out var minY, out var maxY, false, out var axisXReadOnly, out var axisYReadOnly);
				float segmentTop2 = m_iMarginTop + 1;
				float num7 = m_Chart.lmtcs - m_iMarginBottom - m_iMarginTop - 2;
				if (axisYReadOnly != null)
				{
					axisYReadOnly.GetGraphSegmentTopAndHeight(out segmentTop2, out num7);
				}
				RenderingDefinitions.PointFloat pointFloat = LocationToValueCoord(minY, minX, segmentTop2, num7, axisXReadOnly, axisYReadOnly);
				RenderingDefinitions.PointFloat pointFloat2 = LocationToValueCoord(maxY, maxX, segmentTop2, num7, axisXReadOnly, axisYReadOnly);
				num = (int)pointFloat.X;
				num3 = (int)pointFloat.Y;
				num2 = (int)pointFloat2.X;
				num4 = (int)pointFloat2.Y;
				break;
			}
			// The adjusted rectangle replaces the normalised one; Operation and EndPoint stay as
			// set above.
			m_zoomingInfo.MinX = num;
			m_zoomingInfo.MinY = num3;
			m_zoomingInfo.MaxX = num2;
			m_zoomingInfo.MaxY = num4;
		}

		/// <summary>
		/// In a Layered layout, top and bottom are bounded to the plot rows only when rectPlus is
		/// set. In other layouts they are always bounded to m_zoomingInfo.YAxis's segment, which
		/// must then be non-null. A segment top of 50.7 with height 200 gives limits 50 and 250
		/// after the int casts.
		/// </summary>
		private void FitZoomRectangleVertically(bool rectPlus, ref int posTop, ref int posBottom)
		{
			if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
			{
				if (rectPlus)
				{
					ChartTools.LimitMinAndMaxToValues(m_iMarginTop + 1, m_Chart.lmtcs - m_iMarginBottom - 1, ref posTop, ref posBottom);
				}
			}
			else
			{
				m_zoomingInfo.YAxis.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
				ChartTools.LimitMinAndMaxToValues((int)segmentTop, (int)(segmentTop + segmentHeight), ref posTop, ref posBottom);
			}
		}

		/// <summary>
		/// Returns the pixel span of a range centred on the X axis's m_dZoomOrigin. The half-width
		/// is the distance, in axis units, from the origin to the value xqrnh gives for
		/// posOnDeviceX. It returns false with zero outputs when there is no X axis, or when
		/// limiting and the origin lies outside m_dMinimum..m_dMaximum.
		/// </summary>
		private bool GetXRangeAboutZoomOrigin(int posOnDeviceX, bool limitInsideGraph, out int posLeft, out int posRight)
		{
			AxisX axisX = m_zoomingInfo.XAxis;
			if (axisX == null)
			{
				posLeft = (posRight = 0);
				return false;
			}
			axisX.xqrnh(posOnDeviceX, out var num, false);
			double num2 = Math.Abs(num - axisX.m_dZoomOrigin);
			if (limitInsideGraph)
			{
				if (axisX.m_dZoomOrigin < axisX.m_dMinimum || axisX.m_dMaximum < axisX.m_dZoomOrigin)
				{
					posLeft = (posRight = 0);
					return false;
				}
				// While limiting, the half-width shrinks to the nearer axis end, so the range
				// stays centred. Minimum 0, maximum 100, origin 30 and pointer value 80 give a
				// half-width of 50, cut to 30, so the range is 0 to 60.
				if (axisX.m_dZoomOrigin - num2 < axisX.m_dMinimum)
				{
					num2 = axisX.m_dZoomOrigin - axisX.m_dMinimum;
				}
				if (axisX.m_dMaximum < axisX.m_dZoomOrigin + num2)
				{
					num2 = axisX.m_dMaximum - axisX.m_dZoomOrigin;
				}
			}
			// Both ends go through xqrne and are then ordered, so posLeft is never greater than
			// posRight.
			posLeft = (int)axisX.xqrne(axisX.m_dZoomOrigin - num2);
			posRight = (int)axisX.xqrne(axisX.m_dZoomOrigin + num2);
			ChartTools.GetMinAndMaxFromValues(posLeft, posRight, out posLeft, out posRight);
			return true;
		}

		/// <summary>
		/// Y counterpart of GetXRangeAboutZoomOrigin. It reads m_zoomingInfo.YAxis without a null
		/// check, so an axis must already be set. When it limits, the range stays inside the axis
		/// but is not always centred on the origin.
		/// </summary>
		private bool GetYRangeAboutZoomOrigin(int posOnDeviceY, bool limitInsideGraph, out int posTop, out int posBottom)
		{
			AxisY axisY = m_zoomingInfo.YAxis;
			axisY.faoyy(posOnDeviceY, out var num);
			double num2 = num - axisY.m_dZoomOrigin;
			if (num2 < 0.0)
			{
				num2 = 0.0 - num2;
			}
			double num3 = axisY.m_dMinimum;
			double num4 = axisY.m_dMaximum;
			// Limits apply in a Layered layout only when limitInsideGraph is set, and always for
			// any other non-null layout. With m_axisLayout null, the plain symmetric range below
			// is used.
			if ((m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered && limitInsideGraph) || (m_axisLayout != null && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered))
			{
				if (axisY.m_dZoomOrigin < axisY.m_dMinimum || axisY.m_dMaximum < axisY.m_dZoomOrigin)
				{
					posTop = (posBottom = 0);
					return false;
				}
				num2 = axisY.m_dZoomOrigin - num;
				if (num2 < 0.0)
				{
					num2 = 0.0 - num2;
				}
				// If the lower end would pass m_dMinimum, the range becomes the minimum up to its
				// mirror about the origin. For example, minimum 0, origin 20 and pointer value 70
				// give 0 to 40.
				if (axisY.m_dZoomOrigin - num2 < axisY.m_dMinimum)
				{
					num3 = axisY.m_dMinimum;
					num4 = axisY.m_dZoomOrigin + (axisY.m_dZoomOrigin - axisY.m_dMinimum);
				}
				else
				{
					num3 = axisY.m_dZoomOrigin - num2;
					num4 = axisY.m_dZoomOrigin + num2;
				}
				// If the upper end passes m_dMaximum, it is pinned there and the lower end mirrors
				// it. For example, maximum 100, origin 80 and pointer value 30 give 30 to 130
				// first, then 60 to 100.
				if (axisY.m_dMaximum < num4)
				{
					num2 = num4 - axisY.m_dMaximum;
					num4 = axisY.m_dMaximum;
					num3 = axisY.m_dZoomOrigin - (num4 - axisY.m_dZoomOrigin);
				}
			}
			else
			{
				num3 = axisY.m_dZoomOrigin - num2;
				num4 = axisY.m_dZoomOrigin + num2;
			}
			posTop = (int)axisY.faozf(num3);
			posBottom = (int)axisY.faozf(num4);
			ChartTools.GetMinAndMaxFromValues(posTop, posBottom, out posTop, out posBottom);
			return true;
		}

		/// <summary>
		/// Reads the *New values as the current rectangle and rewrites them so that width over
		/// height equals the plot-area ratio. The first point (posOnDeviceX, posOnDeviceY) and the
		/// second point decide the anchoring. Nothing happens unless an aspect ratio other than Off
		/// is set.
		/// </summary>
		private void ApplyAspectRatioToZoomRectangle(int posOnDeviceX, int posOnDeviceY, int posOnDeviceX2, int posOnDeviceY2, ref int posOnDeviceXNew, ref int posOnDeviceX2New, ref int posOnDeviceYNew, ref int posOnDeviceY2New)
		{
			if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null && m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
			{
				// The plot extents are lmtct and lmtcs less the margins and 2; num3 is their
				// width-to-height ratio.
				double num = m_Chart.lmtct - m_iMarginLeft - m_iMarginRight - 2;
				double num2 = m_Chart.lmtcs - m_iMarginTop - m_iMarginBottom - 2;
				AxisX axis = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
				AxisY axis2 = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];
				double num3 = num / num2;
				double num4 = posOnDeviceX2New - posOnDeviceXNew;
				double num5 = posOnDeviceY2New - posOnDeviceYNew;
				// The shorter side grows so the ratio holds, and nothing shrinks here. With ratio
				// 2, a 100 by 80 rectangle becomes 160 by 80, and a 200 by 50 one becomes 200 by
				// 100.
				if (num4 < num5 * num3)
				{
					num4 = num5 * num3;
				}
				else
				{
					num5 = num4 / num3;
				}
				// When limiting, a side larger than the plot is cut to the plot size and the other
				// side is scaled by the same factor. With a 600 by 300 plot, a size of 800 by 400
				// becomes 600 by 300.
				if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
				{
					if (num < num4)
					{
						double num6 = num / num4;
						num4 = num;
						num5 *= num6;
					}
					if (num2 < num5)
					{
						double num7 = num2 / num5;
						num5 = num2;
						num4 *= num7;
					}
				}
				// About the origin, the rectangle is centred on the first point. Otherwise it
				// starts at the first point and extends toward the side where the second point
				// lies.
				if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
				{
					posOnDeviceXNew = posOnDeviceX - (int)(num4 / 2.0);
					posOnDeviceX2New = posOnDeviceXNew + (int)num4;
					posOnDeviceYNew = posOnDeviceY - (int)(num5 / 2.0);
					posOnDeviceY2New = posOnDeviceYNew + (int)num5;
				}
				else
				{
					if (posOnDeviceX < posOnDeviceX2)
					{
						posOnDeviceXNew = posOnDeviceX;
						posOnDeviceX2New = posOnDeviceXNew + (int)num4;
					}
					else
					{
						posOnDeviceXNew = posOnDeviceX - (int)num4;
						posOnDeviceX2New = posOnDeviceX;
					}
					if (posOnDeviceY < posOnDeviceY2)
					{
						posOnDeviceYNew = posOnDeviceY;
						posOnDeviceY2New = posOnDeviceYNew + (int)num5;
					}
					else
					{
						posOnDeviceY2New = posOnDeviceY;
						posOnDeviceYNew = posOnDeviceY2New - (int)num5;
					}
				}
				if (!m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
				{
					return;
				}
				// In the centred case, each edge that crosses its limit is pinned, and the
				// opposite edge is mirrored about the centre. The other axis's half-size comes
				// from the ratio. The checks run left, right, top, bottom, so a later one can
				// override an earlier one. Centre x 120, left limit 99 and ratio 2 give x from 99
				// to 141 and y of centre ±10.
				if (this.ZoomPanOptions.m_bRectangleZoomAboutOrigin)
				{
					if (posOnDeviceXNew < m_iMarginLeft - 1)
					{
						posOnDeviceXNew = m_iMarginLeft - 1;
						int num8 = posOnDeviceX - posOnDeviceXNew;
						posOnDeviceX2New = posOnDeviceX + num8;
						int num9 = (int)(num8 / num3);
						posOnDeviceYNew = posOnDeviceY - num9;
						posOnDeviceY2New = posOnDeviceY + num9;
					}
					if (m_Chart.lmtct - m_iMarginRight - 1 < posOnDeviceX2New)
					{
						posOnDeviceX2New = m_Chart.lmtct - m_iMarginRight - 1;
						int num10 = posOnDeviceX2New - posOnDeviceX;
						posOnDeviceXNew = posOnDeviceX - num10;
						int num11 = (int)(num10 / num3);
						posOnDeviceYNew = posOnDeviceY - num11;
						posOnDeviceY2New = posOnDeviceY + num11;
					}
					if (posOnDeviceYNew < m_iMarginTop + 1)
					{
						posOnDeviceYNew = m_iMarginTop + 1;
						int num12 = posOnDeviceY - posOnDeviceYNew;
						posOnDeviceY2New = posOnDeviceY + num12;
						int num13 = (int)(num12 * num3);
						posOnDeviceXNew = posOnDeviceX - num13;
						posOnDeviceX2New = posOnDeviceX + num13;
					}
					if (m_Chart.lmtcs - m_iMarginBottom - 1 < posOnDeviceY2New)
					{
						posOnDeviceY2New = m_Chart.lmtcs - m_iMarginBottom - 1;
						int num14 = posOnDeviceY2New - posOnDeviceY;
						posOnDeviceYNew = posOnDeviceY - num14;
						int num15 = (int)(num14 * num3);
						posOnDeviceXNew = posOnDeviceX - num15;
						posOnDeviceX2New = posOnDeviceX + num15;
					}
					return;
				}
				// In the anchored case, a left overflow pins the left edge and moves the right
				// edge to the first point's X. The height is then recomputed from the new width,
				// anchored at the first point's Y on the second point's side.
				if (posOnDeviceXNew < m_iMarginLeft - 1)
				{
					posOnDeviceXNew = m_iMarginLeft - 1;
					posOnDeviceX2New = posOnDeviceX;
					num4 = posOnDeviceX2New - posOnDeviceXNew;
					if (posOnDeviceY2 < posOnDeviceY)
					{
						posOnDeviceY2New = posOnDeviceY;
						posOnDeviceYNew = posOnDeviceY2New - (int)(num4 / num3);
						num5 = posOnDeviceY2New - posOnDeviceYNew;
					}
					else
					{
						posOnDeviceYNew = posOnDeviceY;
						posOnDeviceY2New = posOnDeviceYNew + (int)(num4 / num3);
						num5 = posOnDeviceY2New - posOnDeviceYNew;
					}
				}
				// A top overflow pins the top. The bottom comes from the first point when dragging
				// up, else from the unadjusted second point. The width follows from the height and
				// is anchored at the first point's X.
				if (posOnDeviceYNew < m_iMarginTop + 1)
				{
					posOnDeviceYNew = m_iMarginTop + 1;
					if (posOnDeviceY2 < posOnDeviceY)
					{
						posOnDeviceY2New = posOnDeviceY;
					}
					else
					{
						posOnDeviceY2New = posOnDeviceY2;
					}
					num5 = posOnDeviceY2New - posOnDeviceYNew;
					if (posOnDeviceX2 < posOnDeviceX)
					{
						posOnDeviceX2New = posOnDeviceX;
						posOnDeviceXNew = posOnDeviceX2New - (int)(num5 * num3);
						num4 = posOnDeviceX2New - posOnDeviceXNew;
					}
					else
					{
						posOnDeviceXNew = posOnDeviceX;
						posOnDeviceX2New = posOnDeviceXNew + (int)(num5 * num3);
						num4 = posOnDeviceX2New - posOnDeviceXNew;
					}
				}
				// A right overflow pins the right edge, restarts the left edge at the first point
				// and derives the height from the width, as in the left case.
				if (m_Chart.lmtct - m_iMarginRight - 1 < posOnDeviceX2New)
				{
					posOnDeviceX2New = m_Chart.lmtct - m_iMarginRight - 1;
					posOnDeviceXNew = posOnDeviceX;
					num4 = posOnDeviceX2New - posOnDeviceXNew;
					if (posOnDeviceY2 < posOnDeviceY)
					{
						posOnDeviceY2New = posOnDeviceY;
						posOnDeviceYNew = (int)(posOnDeviceY2New - num4 / num3);
					}
					else
					{
						posOnDeviceYNew = posOnDeviceY;
						posOnDeviceY2New = (int)(posOnDeviceYNew + num4 / num3);
					}
					num5 = posOnDeviceY2New - posOnDeviceYNew;
				}
				// A bottom overflow pins the bottom and takes the top from the smaller of the two
				// raw Y values. The width then comes from the height, anchored at the first
				// point's X.
				if (m_Chart.lmtcs - m_iMarginBottom - 1 < posOnDeviceY2New)
				{
					posOnDeviceY2New = m_Chart.lmtcs - m_iMarginBottom - 1;
					if (posOnDeviceY < posOnDeviceY2)
					{
						posOnDeviceYNew = posOnDeviceY;
					}
					else
					{
						posOnDeviceYNew = posOnDeviceY2;
					}
					num5 = posOnDeviceY2New - posOnDeviceYNew;
					if (posOnDeviceX < posOnDeviceX2)
					{
						posOnDeviceXNew = posOnDeviceX;
						posOnDeviceX2New = (int)(posOnDeviceXNew + num5 * num3);
					}
					else
					{
						posOnDeviceX2New = posOnDeviceX;
						posOnDeviceXNew = (int)(posOnDeviceX2New - num5 * num3);
					}
				}
			}
		}

		/// <summary>
		/// Turns a finished drag into an ordered pixel rectangle using the configured mode. In
		/// non-layered layouts it bounds Y to the zooming axis's segment, and it bounds everything
		/// to the plot area when limiting. m_zoomPanOptions and m_axisLayout are read without null
		/// checks.
		/// </summary>
		protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation(int startX, int stopX, int startY, int stopY, out int minX, out int maxX, out int minY, out int maxY)
		{
			bool result = false;
			// Plot limits used when limiting: segmentTop is the top, num the bottom, segmentBottom
			// the left and num2 the right.
			int segmentTop = m_iMarginTop + 1;
			int num = m_Chart.lmtcs - m_iMarginBottom - 1;
			int segmentBottom = m_iMarginLeft + 1;
			int num2 = m_Chart.lmtct - m_iMarginRight - 1;
			AxisY axisY = null;
			if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
			{
				ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
				// The result is true only in HorizontalAndVertical and Horizontal modes, when
				// stopX is at or left of startX; every other mode returns false.
				result = stopX <= startX;
				ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
				axisY = GetZoomingYAxisAt(startY);
			}
			else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal)
			{
				ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
				result = stopX <= startX;
				// Horizontal mode spans the plot rows, and axisY stays null, so no segment bound
				// applies.
				minY = m_iMarginTop;
				maxY = m_Chart.lmtcs - m_iMarginBottom - 1;
			}
			else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical)
			{
				ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
				axisY = GetZoomingYAxisAt(startY);
				// Without a zooming Y axis at startY, the span collapses to zero height at minY.
				if (axisY == null)
				{
					maxY = minY;
				}
				minX = m_iMarginLeft;
				maxX = m_Chart.lmtct - m_iMarginRight - 1;
			}
			else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin)
			{
				MirrorXAboutZoomOrigin(startX, stopX, out minX, out maxX);
				MirrorYAboutZoomOrigin(startY, stopY, out minY, out maxY, out axisY);
			}
			else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin)
			{
				MirrorXAboutZoomOrigin(startX, stopX, out minX, out maxX);
				ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
			}
			else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
			{
				MirrorYAboutZoomOrigin(startY, stopY, out minY, out maxY, out axisY);
				ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
			}
			else
			{
				ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
				ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
			}
			// Bounds Y to the chosen axis's segment, truncating the float limits to int.
			if (m_axisLayout.m_YAxesLayout != YAxesLayout.Layered && axisY != null)
			{
				axisY.GetGraphSegmentTopAndHeight(out var segmentTop2, out var segmentHeight);
				if (minY < segmentTop2)
				{
					minY = (int)segmentTop2;
				}
				if (segmentTop2 + segmentHeight < maxY)
				{
					maxY = (int)(segmentTop2 + segmentHeight);
				}
			}
			if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
			{
				if (minX < segmentBottom)
				{
					minX = segmentBottom;
				}
				if (num2 < maxX)
				{
					maxX = num2;
				}
				if (minY < segmentTop)
				{
					minY = segmentTop;
				}
				if (num < maxY)
				{
					maxY = num;
				}
			}
			return result;
		}

		/// <summary>
		/// When there is a zooming X axis, only the second point is used. The span runs from it to
		/// its reflection about the origin's pixel from ValueToCoord, in order. With the origin at
		/// 300, a second point of 260 gives 260 to 340, and 350 gives 250 to 350. Without an axis,
		/// the two points are simply ordered.
		/// </summary>
		private void MirrorXAboutZoomOrigin(int posOnDeviceX, int posOnDeviceX2, out int newPosOnDeviceX, out int newPosOnDeviceX2)
		{
			AxisX axisX = GetZoomingXAxis();
			if (axisX != null)
			{
				int num = (int)axisX.ValueToCoord(axisX.m_dZoomOrigin, true);
				newPosOnDeviceX = posOnDeviceX2;
				int num2 = num - newPosOnDeviceX;
				newPosOnDeviceX2 = num + num2;
				if (newPosOnDeviceX2 < newPosOnDeviceX)
				{
					int num3 = newPosOnDeviceX2;
					newPosOnDeviceX2 = newPosOnDeviceX;
					newPosOnDeviceX = num3;
				}
			}
			else
			{
				ChartTools.GetMinAndMaxFromValues(posOnDeviceX, posOnDeviceX2, out newPosOnDeviceX, out newPosOnDeviceX2);
			}
		}

		/// <summary>
		/// Works like MirrorXAboutZoomOrigin, but for Y. The axis is found at the first point and
		/// the origin pixel comes from faozf. The axis is returned so the caller can bound Y to its
		/// segment.
		/// </summary>
		private void MirrorYAboutZoomOrigin(int posOnDeviceY, int posOnDeviceY2, out int newPosOnDeviceY, out int newPosOnDeviceY2, out AxisY axisYFirst)
		{
			axisYFirst = GetZoomingYAxisAt(posOnDeviceY);
			if (axisYFirst != null)
			{
				int num = (int)axisYFirst.faozf(axisYFirst.m_dZoomOrigin);
				newPosOnDeviceY = posOnDeviceY2;
				int num2 = num - newPosOnDeviceY;
				newPosOnDeviceY2 = num + num2;
				if (newPosOnDeviceY2 < newPosOnDeviceY)
				{
					int num3 = newPosOnDeviceY2;
					newPosOnDeviceY2 = newPosOnDeviceY;
					newPosOnDeviceY = num3;
				}
			}
			else
			{
				ChartTools.GetMinAndMaxFromValues(posOnDeviceY, posOnDeviceY2, out newPosOnDeviceY, out newPosOnDeviceY2);
			}
		}

		/// <summary>
		/// Returns the first zooming-enabled X axis that is visible, else the first enabled one,
		/// else null.
		/// </summary>
		private AxisX GetZoomingXAxis()
		{
			AxisX axisX = null;
			if (m_listXAxes != null)
			{
				foreach (AxisX listXAxis in m_listXAxes)
				{
					if (!listXAxis.m_bZoomingEnabled)
					{
						continue;
					}
					if (listXAxis.m_bVisible)
					{
						axisX = listXAxis;
						break;
					}
					if (axisX == null)
					{
						axisX = listXAxis;
					}
				}
			}
			return axisX;
		}

		/// <summary>
		/// Only zooming-enabled axes count. In a Layered layout it returns the first visible one,
		/// else the first enabled one. Otherwise it returns the first whose segment contains
		/// posOnDeviceY, ends included, or null. Unlike the loop in UpdateZoomRectangle, visibility
		/// matters here in a Layered layout.
		/// </summary>
		private AxisY GetZoomingYAxisAt(int posOnDeviceY)
		{
			AxisY axisY = null;
			if (m_listYAxes != null)
			{
				float segmentTop;
				float segmentHeight;
				foreach (AxisY listYAxis in m_listYAxes)
				{
					if (!listYAxis.m_bZoomingEnabled)
					{
						continue;
					}
					// m_axisLayout is read without a null check once an enabled axis is reached.
					if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
					{
						if (listYAxis.m_bVisible)
						{
							return listYAxis;
						}
						if (axisY == null)
						{
							axisY = listYAxis;
						}
					}
					else
					{
						listYAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
						if (segmentTop <= posOnDeviceY && posOnDeviceY <= segmentTop + segmentHeight)
						{
							return listYAxis;
						}
					}
				}
			}
			return axisY;
		}

		/// <summary>
		/// pos is an X pixel and pos2 a Y pixel. Each is clamped into the plot area, and the flags
		/// record which sides were crossed.
		/// </summary>
		private void ClampToGraphArea(ref int pos, ref int pos2, out bool over_left, out bool over_right, out bool over_top, out bool over_bottom)
		{
			over_left = (over_right = (over_top = (over_bottom = false)));
			if (pos < m_iMarginLeft + 1)
			{
				pos = m_iMarginLeft + 1;
				over_left = true;
			}
			if (pos2 < m_iMarginTop + 1)
			{
				pos2 = m_iMarginTop + 1;
				over_top = true;
			}
			int num = m_Chart.lmtct - m_iMarginRight;
			int num2 = m_Chart.lmtcs - m_iMarginBottom;
			if (num - 1 < pos)
			{
				pos = num - 1;
				over_right = true;
			}
			if (num2 - 1 < pos2)
			{
				pos2 = num2 - 1;
				over_bottom = true;
			}
		}


		/// <summary>
		/// The band takes over the moused object only if nothing is active, the band is resizing or
		/// its resize edge is under the pointer (m_bIsOverBorder; HandleBandResize). The series it replaces is added to dragReceivers first, so it is set idle below.
		/// </summary>
		private void ActivateBandInteraction(List<SeriesBaseXY> dragReceivers, Band band, SeriesBaseXY dataPoinSel, UserInteractiveObject.InteractionState seriesSelState)
		{
			if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null || band.m_eInteraction == UserInteractiveObject.InteractionState.Resize || band.m_bIsOverBorder)
			{
				// Only a highlighted series that is not the band is queued, and never twice.
				if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != band && m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY && !dragReceivers.Contains(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY))
				{
					dragReceivers.Add(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY);
				}
				m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = band;
			}
			// Every receiver except m_mouseOverUserInteractiveObject_LastTime goes idle, and any bands among them have m_bIsOverBorder cleared.
			foreach (SeriesBaseXY item in dragReceivers)
			{
				if ((object)item != m_mouseOverUserInteractiveObject_LastTime)
				{
					SetInteractiveObjectToIdle(item);
					if (item is Band)
					{
						(item as Band).m_bIsOverBorder = false;
					}
				}
			}
			// dataPoinSel goes idle unless it is the band or m_mouseOverUserInteractiveObject_LastTime; if its m_eInteractionPrev is still not Idle
			// afterwards, it takes seriesSelState.
			if ((object)dataPoinSel != band && (object)dataPoinSel != m_mouseOverUserInteractiveObject_LastTime)
			{
				SetInteractiveObjectToIdle(dataPoinSel);
				if (dataPoinSel.m_eInteractionPrev != UserInteractiveObject.InteractionState.Idle)
				{
					dataPoinSel.m_eInteractionPrev = seriesSelState;
				}
			}
		}
		// ViewXY.DeviceMoved calls it.
		/// <summary>
		/// Returns true when some Y axis is active or a dragged series can be dropped on one, and
		/// returns false at once without natiy.
		/// </summary>
		private bool HandleYAxesUserInteraction(UserInteractiveDeviceEventArgs deviceState, UserInteractiveDeviceEventType eventType, bool tracking)
		{
			if (m_Chart == null)
			{
				return false;
			}
			// flag is the result. flag2 marks a Y axis that can take the dragged series, and flag3
			// marks a drag where some axis cannot.
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			if (m_listYAxes != null)
			{
				foreach (AxisY listYAxis in m_listYAxes)
				{
					// An axis is skipped only when it is the previously moused object and idle.
					if (m_mouseOverUserInteractiveObject_LastTime != listYAxis || listYAxis.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
					{
						// Each axis that is not skipped processes the event itself, with position
						// status Unknown.
						listYAxis.ProcessUserInteraction(deviceState, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, tracking, false);
						if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY)
						{
							SeriesBaseXY seriesBaseXY = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY;
							if (seriesBaseXY.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
							{
								// An axis is a drop target when it allows series drag-drop, its
								// m_eOverlapState is RectLine and it is not the series' natkq.
								if (listYAxis.m_bAllowSeriesDragDrop && listYAxis.m_eOverlapState == Axes.AxisXYBase.OverlapState.RectLine && listYAxis != seriesBaseXY.natkq)
								{
									flag2 = true;
								}
								else
								{
									flag3 = true;
								}
							}
						}
						// A non-idle axis becomes the highlighted item; if several are non-idle,
						// the last in the list wins.
						if (listYAxis.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
						{
							m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = listYAxis;
							flag = true;
							// m_map.naupz is set when nauxu is nonzero or the axis is being
							// dragged, and only if m_map exists.
							if (listYAxis.nauxu != 0 || listYAxis.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
							{
								if (m_map != null)
								{
									m_map.naupz = true;
								}
							}
						}
					}
				}
			}
			// A drop target takes precedence over flag3: the hand cursor is shown and true is
			// returned, even when no axis is active.
			if (flag2)
			{
				SetChartCursor(MouseCursors.Hand);
				flag = true;
			}
			else if (flag3)
			{
				// Otherwise the cursor follows the highlighted item, and lmtfd is truncated to
				// ints for the position checks; flag is left unchanged.
				Double2 lmtfd = m_Chart.lmtfd;
				int num = (int)lmtfd.X;
				int num2 = (int)lmtfd.Y;
				// ConstantLine and Band are tested before the general UserInteractiveObject case,
				// and each changes the cursor only when IsPositionOver holds.
				if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ConstantLine)
				{
					if (m_Chart.IsPositionOver(num, num2))
					{
						SetChartCursor(MouseCursors.HSplit);
					}
				}
				else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is Band)
				{
					if (m_Chart.IsPositionOver(num, num2))
					{
						(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as Band).SetProperCursor();
					}
				}
				else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
				{
					UserInteractiveObject userInteractiveObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
					// A dragged object switches to No unless it already shows No. A series keeps
					// its cursor when m_bDisableDragging is false.
					if (userInteractiveObject.m_eInteraction == UserInteractiveObject.InteractionState.Drag && m_Chart.Cursor != MouseCursors.No)
					{
						if (userInteractiveObject is SeriesBaseXY)
						{
							if ((userInteractiveObject as SeriesBaseXY).m_bDisableDragging)
							{
								SetChartCursor(MouseCursors.No);
							}
						}
						else
						{
							SetChartCursor(MouseCursors.No);
						}
					}
				}
			}
			return flag;
		}

}
}
