/*
 * Works out the screen rectangle for rectangle zooming in an XY view, and handles mouse-move
 * feedback for Y axes and drag-and-drop objects.
 * RectangleZoom_CalculateRectangleBoundaries_PostProcess is the driver. On the first call of a
 * zoom gesture it picks reference X and Y axes and the start point, and it stores these in nvjln
 * fields. On every call it sets the zoom sign and the plain min/max rectangle, then refines the
 * rectangle through the CalculateMinMax* helpers according to the zoom mode, the aspect ratio and
 * the limit-inside-graph flag. The results are shared through the nvjln ZoomReference_* and
 * RectangleZoom_* fields, so later calls in the same gesture reuse the axes chosen on the first
 * one. The remaining methods find axes, clamp points to the plot area and update interaction state
 * and cursors while the mouse moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.PointGrids;
using ElvaRo.RenderingDefinitions.Shapes;

using ElvaRo.WinForms.Charting.MarkersAndIndicators;

using ElvaRo.WinForms.Charting.Views.ViewXY.Model3D;

namespace ElvaRo.WinForms.Charting.Views.ViewXY {
	public partial class ViewXY : View2D
	{
		#region CALCULATE RECTANGLE ZOOM

		/// <summary>
		/// Always stores the plain min/max of start and stop into nvjln.RectangleZoom_* first. Any
		/// early return passes through RectangleZoom_ApplyStartStopBoundaries and leaves that plain
		/// rectangle in place. Only a full run through both switches overwrites it with the
		/// mode-adjusted left/right/top/bottom at the end.
		/// </summary>
		private void RectangleZoom_CalculateRectangleBoundaries_PostProcess(int startX, int startY, int stopX, int stopY)
		{
			// These defaults apply when m_zoomPanOptions is null: both directions, no aspect ratio
			// and no clamping. Aspect ratio stays Off unless both the options and their
			// aspect-ratio object exist, so the non-Off branch below can dereference
			// m_aspectRatio.
			RectangleZoomMode rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
			ViewAspectRatio viewAspectRatio = ViewAspectRatio.Off;
			bool bLimitRectangleZoomInsideGraph = false;
			if (m_zoomPanOptions != null) {
				rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
				if (m_zoomPanOptions.m_aspectRatio != null) {
					viewAspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
				}
				bLimitRectangleZoomInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
			}

			if (this.m_listXAxes != null && this.m_listYAxes != null) {
				// The reference axes and the start point are chosen only once per gesture, guarded
				// by m_bWithinRectangleZooming. Later calls during the same drag keep them even if
				// the pointer moves into another axis segment.
				if (!nvjln.m_bWithinRectangleZooming) {
					nvjln.RectangleZoom_StoreViewAxesBeforeZoom();
					nvjln.m_bWithinRectangleZooming = true;

					AxisY axisYForReference = null;
					// In layered layout the first zoom-enabled Y axis is taken. Otherwise the
					// first zoom-enabled axis whose segment contains stopY is taken, or null if
					// none does. For example, with segments top 10 height 100 and top 120 height
					// 100, stopY 150 selects the second axis.
					for (int i = 0; i < m_listYAxes.Count; ++i) {
						AxisY axisY = m_listYAxes[i];
						if (axisY.m_bZoomingEnabled) {
							axisYForReference = axisY;
							if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) {
								break;
							}

							float fTop, fHeight;
							axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
							if (fTop <= stopY && stopY <= fTop + fHeight) {
								///	this is the axis for reference
								break;
							}
							// Cleared so that a zoom-enabled axis whose segment missed stopY is
							// not left as the result when the loop ends.
							axisYForReference = null;
						}
					}
					AxisX xAxisForReference = RectangleZoom_FindXAxisForReference();
					nvjln.ZoomReference_Start.X = startX;
					nvjln.ZoomReference_Start.Y = startY;
					nvjln.ZoomReference_AxisX = xAxisForReference;
					nvjln.ZoomReference_AxisY = axisYForReference;
				}
			}
			// Runs on every call, not only on the first call of a gesture.
			nvjln.RectangleZoom_ViewAxesBeforeZoom_Store();

			// Sign in AboutXYZoomOrigin mode: if the start X and stop X lie on different sides of
			// the X zoom-origin pixel, the sign is NegativeMinusX, otherwise NegativeMinusY. For
			// example, origin at 300, start 250 and stop 350 give NegativeMinusX, while start 250
			// and stop 280 give NegativeMinusY.
			if (rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin && nvjln.ZoomReference_AxisX != null) {
				if (startX == stopX && startY == stopY) {
					///	no actual rectangle
					nvjln.RectangleZoom_Sign = RectangleZoomSign.None;
				} else {
					AxisX xAxisForReference = nvjln.ZoomReference_AxisX;
					float zoomOriginCoordinate = xAxisForReference.ValueToCoordinate(xAxisForReference.m_dZoomOrigin, false, null);
					// The sign becomes negative-minus-X when the start and end points lie on
					// different sides of the zoom origin coordinate. The stop point of this call is
					// used, because ZoomReference_End is only updated further down.
					bool leftDiff = nvjln.ZoomReference_Start.X < zoomOriginCoordinate;
					bool rightDiff = stopX < zoomOriginCoordinate;
					nvjln.RectangleZoom_Sign = (leftDiff != rightDiff) ? RectangleZoomSign.NegativeMinusX : RectangleZoomSign.NegativeMinusY;
				}
			} else if (rectangleZoomMode == RectangleZoomMode.Vertical) {
				// Vertical mode takes its sign from the Y direction only. A downward drag (stopY
				// larger) gives NegativeMinusY, an upward drag gives NegativeMinusX, and no Y
				// movement gives None.
				if (startY < stopY) {
					nvjln.RectangleZoom_Sign = RectangleZoomSign.NegativeMinusY;
				} else if (stopY < startY) {
					nvjln.RectangleZoom_Sign = RectangleZoomSign.NegativeMinusX;
				} else {
					nvjln.RectangleZoom_Sign = RectangleZoomSign.None;
				}
			} else if (rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin) {
				if (startX == stopX && startY == stopY) {
					///	no actual rectangle
					nvjln.RectangleZoom_Sign = RectangleZoomSign.None;
				} else {
					// Falls back to startY when there is no reference Y axis. The origin pixel is
					// truncated to int.
					int zoomOriginCoordinate = startY;
					AxisY yAxisForReference = nvjln.ZoomReference_AxisY;
					if (yAxisForReference != null) {
						zoomOriginCoordinate = (int)yAxisForReference.ValueToCoordinate(yAxisForReference.m_dZoomOrigin);
					}
					// NegativeMinusX only when the drag goes leftward and the stop point lies
					// below the Y zoom-origin pixel, meaning a larger Y coordinate. Every other
					// real drag gives NegativeMinusY.
					nvjln.RectangleZoom_Sign = (stopX < startX && zoomOriginCoordinate < stopY) ? RectangleZoomSign.NegativeMinusX : RectangleZoomSign.NegativeMinusY;
				}
			} else {
				// The remaining modes take the sign from the horizontal direction only. A
				// rightward drag gives NegativeMinusY, a leftward one NegativeMinusX, and an equal
				// X gives None.
				if (startX < stopX) {
					nvjln.RectangleZoom_Sign = RectangleZoomSign.NegativeMinusY;
				} else if (stopX < startX) {
					nvjln.RectangleZoom_Sign = RectangleZoomSign.NegativeMinusX;
				} else {
					nvjln.RectangleZoom_Sign = RectangleZoomSign.None;
				}
			}

			// Normalizes the order of the corners. For example, start 400 and stop 100 give left
			// 100 and right 400. These are the values an early return leaves in place.
			ChartTools.CalculateMinMax(startX, stopX, out nvjln.RectangleZoom_Left, out nvjln.RectangleZoom_Right);
			ChartTools.CalculateMinMax(startY, stopY, out nvjln.RectangleZoom_Top, out nvjln.RectangleZoom_Bottom);

			int left = nvjln.RectangleZoom_Left, right = nvjln.RectangleZoom_Right;
			int top = nvjln.RectangleZoom_Top, bottom = nvjln.RectangleZoom_Bottom;

			// Updated only after the sign logic above, which therefore reads the stop point from
			// the parameters.
			nvjln.ZoomReference_End.X = stopX;
			nvjln.ZoomReference_End.Y = stopY;
			///	update zoom reference(s)

			Action applyZoomAction = RectangleZoom_ApplyStartStopBoundaries;

			// Each mode needs certain reference axes to convert pixels to values. Without them the
			// plain rectangle is applied and the adjusted write-back at the end is skipped. Modes
			// not listed here also take that path.
			switch (rectangleZoomMode) {
				case RectangleZoomMode.HorizontalAndVertical:
				case RectangleZoomMode.AboutXAxisZoomOrigin:
				case RectangleZoomMode.AboutYAxisZoomOrigin:
				case RectangleZoomMode.AboutXYZoomOrigin:
					if ((nvjln.ZoomReference_AxisX == null) || (nvjln.ZoomReference_AxisY == null)) {
						///	no actual coordinate transformations possible so return without doing anything
						applyZoomAction();
						return;
					}
					break;
				case RectangleZoomMode.Horizontal:
					if (nvjln.ZoomReference_AxisX == null) {
						///	no actual coordinate transformations possible so return without doing anything
						applyZoomAction();
						return;
					}
					break;
				case RectangleZoomMode.Vertical:
					if (nvjln.ZoomReference_AxisY == null) {
						///	no actual coordinate transformations possible so return without doing anything
						applyZoomAction();
						return;
					}
					break;
				default:
					///	no actual coordinate transformations possible so return without doing anything
					applyZoomAction();
					return;
			}


			// With aspect ratio Off the rectangle is refined per zoom mode. Any other aspect ratio
			// goes through axis values instead.
			switch (viewAspectRatio) {
				case ViewAspectRatio.Off:
					if (rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin) {
						// Both dimensions are mirrored around the zoom origins, using the stop
						// point. If either axis refuses, for example because its origin lies
						// outside its range while limiting, the plain rectangle is kept.
						if (!CalculateMinMaxCalculateXAxisLimitsForZoomOrigin(stopX, bLimitRectangleZoomInsideGraph, out left, out right)) {
							applyZoomAction();
							return;
						}
						if (!CalculateMinMaxCalculateYAxisLimitsForZoomOrigin(stopY, bLimitRectangleZoomInsideGraph, out top, out bottom)) {
							applyZoomAction();
							return;
						}
					} else if (rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin) {
						if (!CalculateMinMaxCalculateXAxisLimitsForZoomOrigin(stopX, bLimitRectangleZoomInsideGraph, out left, out right)) {
							applyZoomAction();
							return;
						}
						// X is mirrored around the origin, and Y is then clamped to the plot or
						// the reference axis segment.
						CalculateMinMaxCalculateYAxisLimits(bLimitRectangleZoomInsideGraph, ref top, ref bottom);
					} else if (rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin) {
						if (!CalculateMinMaxCalculateYAxisLimitsForZoomOrigin(stopY, bLimitRectangleZoomInsideGraph, out top, out bottom)) {
							applyZoomAction();
							return;
						}
						// Y is mirrored around the origin. X keeps the dragged span and is clamped
						// to the plot's horizontal range only when limiting is on.
						if (bLimitRectangleZoomInsideGraph) {
							ChartTools.CalculateMinMaxForRange(m_iMarginLeft - 1,
								m_ownerChart.ChartWidth - m_iMarginRight - 1,
								ref left, ref right);
						}
					} else if (rectangleZoomMode == RectangleZoomMode.Horizontal) {
						// Horizontal mode ignores the dragged Y: the rectangle spans the full plot
						// height between the margins.
						top = m_iMarginTop + 1;
						bottom = m_ownerChart.ChartHeight - m_iMarginBottom - 1;

						if (bLimitRectangleZoomInsideGraph) {
							ChartTools.CalculateMinMaxForRange(m_iMarginLeft - 1,
								m_ownerChart.ChartWidth - m_iMarginRight - 1,
								ref left, ref right);
						}
					} else if (rectangleZoomMode == RectangleZoomMode.Vertical) {
						// Vertical mode ignores the dragged X: the rectangle spans the full plot
						// width.
						left = m_iMarginLeft - 1;
						right = m_ownerChart.ChartWidth - m_iMarginRight - 1;

						CalculateMinMaxCalculateYAxisLimits(bLimitRectangleZoomInsideGraph, ref top, ref bottom);
					} else if (rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical) {
						if (bLimitRectangleZoomInsideGraph) {
							// On an upward drag with limiting on, the rectangle is re-anchored so
							// that its bottom sits at startY and its height is kept. For example,
							// start 300 and stop 200 give height 100, bottom 300 and top 200.
							if (stopY < startY) {
								int iBottomAdd = bottom - top;
								bottom = startY;
								top = bottom - iBottomAdd;
							}

							ChartTools.CalculateMinMaxForRange(m_iMarginLeft - 1,
								m_ownerChart.ChartWidth - m_iMarginRight - 1,
								ref left, ref right);
						}
						// Called whether or not limiting is on. In a non-layered layout it always
						// clamps to the reference Y axis segment.
						CalculateMinMaxCalculateYAxisLimits(bLimitRectangleZoomInsideGraph, ref top, ref bottom);
					} else {
						///	no change in rectangle zooming behavior
						applyZoomAction();
						return;
					}
					break;
				default:
					// The configured axis indices must fall inside both axis lists. If they do
					// not, the rectangle from the normalization above is written back unchanged.
					if (m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < (m_listXAxes != null ? m_listXAxes.Count : 0) &&
						m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= 0 &&
						m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < (m_listYAxes != null ? m_listYAxes.Count : 0) &&
						m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= 0) {
							double dTopValue, dBottomValue, dLeftValue, dRightValue;
							AxisX xAxisAspectRef = null;
							AxisY yAxisAspectRef = null;
							// The pixel rectangle is converted to axis values with the aspect
							// ratio applied and then mapped back to pixels, so the drawn rectangle
							// shows the ratio-corrected area.
							CalculateAspectRatioZoomValues(left, top, right, bottom,
								out dTopValue, out dBottomValue, out dLeftValue, out dRightValue,
								false, out xAxisAspectRef, out yAxisAspectRef);
							// The default segment is the whole plot area inside the margins, one
							// pixel in from each edge. A reference Y axis replaces it with its own
							// segment.
							float fSegmentTop = m_iMarginTop + 1;
							float fSegmentHeight = m_ownerChart.ChartHeight - m_iMarginBottom - m_iMarginTop - 2;
							if (yAxisAspectRef != null) {
								yAxisAspectRef.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
							}
							ElvaRo.RenderingDefinitions.PointFloat pointStart = AxisValuesToCoordinates(dLeftValue, dTopValue, fSegmentTop, fSegmentHeight, xAxisAspectRef, yAxisAspectRef);
							ElvaRo.RenderingDefinitions.PointFloat pointEnd = AxisValuesToCoordinates(dRightValue, dBottomValue, fSegmentTop, fSegmentHeight, xAxisAspectRef, yAxisAspectRef);
							// Truncated to int. Fractional pixels are dropped, not rounded.
							left = (int)pointStart.X;
							top = (int)pointStart.Y;
							right = (int)pointEnd.X;
							bottom = (int)pointEnd.Y;
					}
					break;
			}


			// Reached only when no early return happened. This replaces the plain min/max
			// rectangle stored earlier.
			nvjln.RectangleZoom_Left = left;
			nvjln.RectangleZoom_Right = right;
			nvjln.RectangleZoom_Top = top;
			nvjln.RectangleZoom_Bottom = bottom;
			///	update zoom rectangle
		}

		/// <summary>
		/// Clamps top/bottom vertically. In layered layout it clamps to the plot area, and only
		/// when limiting is on. Otherwise it always clamps to the reference Y axis segment, so
		/// ZoomReference_AxisY must be non-null; the callers in the post-process method check this
		/// before reaching here.
		/// </summary>
		private void CalculateMinMaxCalculateYAxisLimits(bool bLimitRectangleZoomInsideGraph, ref int top, ref int bottom)
		{
			if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) {
				if (bLimitRectangleZoomInsideGraph) {
					ChartTools.CalculateMinMaxForRange(
						m_iMarginTop + 1,
						m_ownerChart.ChartHeight - m_iMarginBottom - 1,
						ref top, ref bottom);
				}
			} else {
				float fTop, fHeight;
				nvjln.ZoomReference_AxisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
				ChartTools.CalculateMinMaxForRange((int)fTop, (int)(fTop + fHeight), ref top, ref bottom);
			}
		}

		/// <summary>
		/// Builds an X range symmetric about the axis zoom origin. The half-width is the value
		/// distance from the given pixel, the stop X at the call sites, to the origin. For example,
		/// origin 50 and pixel value 20 give 20..80. With limiting on and the axis range 30..100,
		/// the half-width shrinks to 20, giving 30..70.
		/// </summary>
		private bool CalculateMinMaxCalculateXAxisLimitsForZoomOrigin(int startX, bool bLimitRectangleZoomInsideGraph, out int left, out int right)
		{
			AxisX xAxisForReference = nvjln.ZoomReference_AxisX;
			if (xAxisForReference == null) {
				left = right = 0;
				return false;
			}

			double dStartXValueLeft;
			xAxisForReference.CoordinateToValue(startX, out dStartXValueLeft, false);
			double dDiffValue = System.Math.Abs(dStartXValueLeft - xAxisForReference.m_dZoomOrigin);

			if (bLimitRectangleZoomInsideGraph) {
				///	resize leftDiff/rightDiff under certain circumstances
				if (xAxisForReference.m_dZoomOrigin < xAxisForReference.m_dMinimum ||
					xAxisForReference.m_dMaximum < xAxisForReference.m_dZoomOrigin) {
						// Fails while limiting when the zoom origin lies outside the axis
						// minimum..maximum. Left and right are zeroed and the caller falls back to
						// the plain rectangle.
						left = right = 0;
						return false;
				}
				if (xAxisForReference.m_dZoomOrigin - dDiffValue < xAxisForReference.m_dMinimum) {
					dDiffValue = xAxisForReference.m_dZoomOrigin - xAxisForReference.m_dMinimum;
				}
				// Checked after the minimum check, so the half-width ends up as the smaller of the
				// two allowed distances and the range stays symmetric.
				if (xAxisForReference.m_dMaximum < xAxisForReference.m_dZoomOrigin + dDiffValue) {
					dDiffValue = xAxisForReference.m_dMaximum - xAxisForReference.m_dZoomOrigin;
				}
			}

			left = (int)xAxisForReference.ValueToCoordinate(xAxisForReference.m_dZoomOrigin - dDiffValue, false, null);
			right = (int)xAxisForReference.ValueToCoordinate(xAxisForReference.m_dZoomOrigin + dDiffValue, false, null);

			// The value-to-pixel mapping need not keep the order of the values, so the pixels are
			// re-sorted into left and right.
			ChartTools.CalculateMinMax(left, right, out left, out right);

			return true;
		}

		/// <summary>
		/// Y counterpart of the X zoom-origin method. It reads ZoomReference_AxisY without a null
		/// check; the callers reach it only after the reference-axis checks have passed.
		/// </summary>
		private bool CalculateMinMaxCalculateYAxisLimitsForZoomOrigin(int startY, bool bLimitRectangleZoomInsideGraph, out int top, out int bottom)
		{
			AxisY yAxisForReference = nvjln.ZoomReference_AxisY;
			double startYValueTop;
			yAxisForReference.CoordinateToValue(startY, out startYValueTop);
			double dDiffValue = startYValueTop - yAxisForReference.m_dZoomOrigin;
			if (dDiffValue < 0) { dDiffValue = -dDiffValue; }

			double dMinYValue = yAxisForReference.m_dMinimum;
			double dMaxYValue = yAxisForReference.m_dMaximum;

			// Because & binds tighter than ||, this is true either for a layered layout with
			// limiting on or for any non-layered layout. A null m_axisLayout makes it false and
			// gives the plain symmetric range.
			bool bLayeredAxesLimits = (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) & bLimitRectangleZoomInsideGraph ||
				m_axisLayout != null && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered;
			if (bLayeredAxesLimits) {
				///	resize leftDiff/rightDiff under certain circumstances
				if (yAxisForReference.m_dZoomOrigin < yAxisForReference.m_dMinimum ||
					yAxisForReference.m_dMaximum < yAxisForReference.m_dZoomOrigin) {
						top = bottom = 0;
						return false;
				}

				dDiffValue = yAxisForReference.m_dZoomOrigin - startYValueTop;
				if (dDiffValue < 0) { dDiffValue = -dDiffValue; }
				// If the lower bound would fall below the minimum, it is pinned there and the
				// upper bound is mirrored. For example, min 0, origin 20 and diff 30 give 0..40.
				if (yAxisForReference.m_dZoomOrigin - dDiffValue < yAxisForReference.m_dMinimum) {
					dMinYValue = yAxisForReference.m_dMinimum;
					dMaxYValue = yAxisForReference.m_dZoomOrigin + (yAxisForReference.m_dZoomOrigin - yAxisForReference.m_dMinimum);
				} else {
					dMinYValue = yAxisForReference.m_dZoomOrigin - dDiffValue;
					dMaxYValue = yAxisForReference.m_dZoomOrigin + dDiffValue;
				}
				// If the upper bound now exceeds the maximum, it is pinned there and the lower
				// bound is mirrored. For example, max 100, origin 80 and diff 30 give 50..110
				// before the check and 60..100 after it.
				if (yAxisForReference.m_dMaximum < dMaxYValue) {
					dDiffValue = dMaxYValue - yAxisForReference.m_dMaximum;
					dMaxYValue = yAxisForReference.m_dMaximum;
					dMinYValue = yAxisForReference.m_dZoomOrigin - (dMaxYValue - yAxisForReference.m_dZoomOrigin);
				}
			} else {
				// Without limits the range is simply origin ± distance and may extend past the
				// axis minimum and maximum.
				dMinYValue = yAxisForReference.m_dZoomOrigin - dDiffValue;
				dMaxYValue = yAxisForReference.m_dZoomOrigin + dDiffValue;
			}

			// The minimum value gives top and the maximum gives bottom, and the two are then
			// sorted into pixel order.
			top = (int)yAxisForReference.ValueToCoordinate(dMinYValue);
			bottom = (int)yAxisForReference.ValueToCoordinate(dMaxYValue);

			ChartTools.CalculateMinMax(top, bottom, out top, out bottom);
			return true;
		}

		/// <summary>
		/// Reshapes the dragged rectangle to the plot area's pixel aspect ratio by growing the
		/// shorter side. It returns at once when no aspect ratio is set.
		/// </summary>
		private void CalculateMinMaxCommonVariables(int startX, int startY, int stopX, int stopY, ref int left, ref int right, ref int top, ref int bottom)
		{
			if (m_zoomPanOptions == null || m_zoomPanOptions.m_aspectRatio == null || m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off) {
				///	nothing to do
				return;
			}

			double iXAxesLength = m_ownerChart.ChartWidth - m_iMarginLeft - m_iMarginRight - 2;
			double iYAxesLength = m_ownerChart.ChartHeight - m_iMarginTop - m_iMarginBottom - 2;
			_ = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
			_ = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

			// For example, a plot area 800 by 400 gives a ratio of 2. A 100 by 100 drag then
			// becomes 200 wide, and a 300 by 100 drag becomes 150 tall.
			double dDevicePixelsAspectRatio = iXAxesLength / iYAxesLength;

			double iXDistancePixels = right - left;
			double iYDistancePixels = bottom - top;

			if (iXDistancePixels < (iYDistancePixels * dDevicePixelsAspectRatio)) {
				iXDistancePixels = iYDistancePixels * dDevicePixelsAspectRatio;
			} else {
				iYDistancePixels = iXDistancePixels / dDevicePixelsAspectRatio;
			}

			// When limiting is on, an oversized side is scaled down to the plot length, and the
			// other side is scaled by the same factor to keep the ratio. For example, X length 800
			// and a computed width of 1000 give a factor of 0.8.
			if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph) {
				///	check if distances within axes are acceptable
				if (iXAxesLength < iXDistancePixels) {
					///	recalculate dependent variables
					double dFullSize = iXAxesLength / iXDistancePixels;

					iXDistancePixels = iXAxesLength;
					iYDistancePixels *= dFullSize;
				}
				if (iYAxesLength < iYDistancePixels) {
					///	recalculate dependent variables
					double dFullSize = iYAxesLength / iYDistancePixels;

					iYDistancePixels = iYAxesLength;
					iXDistancePixels *= dFullSize;
				}
			}

			// About-origin zoom centers the rectangle on the start point. Otherwise it is anchored
			// at the start point and grows towards the stop point on each axis.
			if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin) {
				left = startX - (int)(iXDistancePixels / 2.0);
				right = left + (int)iXDistancePixels;
				top = startY - (int)(iYDistancePixels / 2.0);
				bottom = top + (int)iYDistancePixels;
			} else {
				if (startX < stopX) {
					left = startX;
					right = left + (int)iXDistancePixels;
				} else {
					left = startX - (int)iXDistancePixels;
					right = startX;
				}
				if (startY < stopY) {
					top = startY;
					bottom = top + (int)iYDistancePixels;
				} else {
					bottom = startY;
					top = bottom - (int)iYDistancePixels;
				}

			}

			///	out
			if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph) {
				// The four edge checks run in turn, and each one rebuilds the rectangle
				// symmetrically around the start point from the edge it crossed, so a later check
				// can override an earlier one.
				if (this.ZoomPanOptions.m_bRectangleZoomAboutOrigin) {
					///	out left,bottom
					if (left < m_iMarginLeft - 1) {
						left = m_iMarginLeft - 1;
						// since left is outside, correct right accordingly
						int iAxisDiff = startX - left;
						right = startX + iAxisDiff;

						// The other dimension is recomputed from the ratio. For example, ratio 2,
						// startX 100 and left clamped to 49 give a half-width of 51 and a vertical
						// half-height of 25.
						int iYOrientedIncrement = (int)(iAxisDiff / dDevicePixelsAspectRatio);
						top = startY - iYOrientedIncrement;
						bottom = startY + iYOrientedIncrement;
					}
					///	out right,top
					if (m_ownerChart.ChartWidth - m_iMarginRight - 1 < right) {
						right = m_ownerChart.ChartWidth - m_iMarginRight - 1;
						// since right is outside, correct left accordingly
						int iAxisDiff = right - startX;
						left = startX - iAxisDiff;

						int iYOrientedIncrement = (int)(iAxisDiff / dDevicePixelsAspectRatio);
						top = startY - iYOrientedIncrement;
						bottom = startY + iYOrientedIncrement;
					}
					///	in left,bottom
					if (top < m_iMarginTop + 1) {
						top = m_iMarginTop + 1;
						// since top is outside, correct bottom accordingly
						int iAxisDiff = startY - top;
						bottom = startY + iAxisDiff;

						int iXOrientedIncrement = (int)(iAxisDiff * dDevicePixelsAspectRatio);
						left = startX - iXOrientedIncrement;
						right = startX + iXOrientedIncrement;
					}
					///	in right,top
					if (m_ownerChart.ChartHeight - m_iMarginBottom - 1 < bottom) {
						bottom = m_ownerChart.ChartHeight - m_iMarginBottom - 1;
						// since bottom is outside, correct top accordingly
						int iAxisDiff = bottom - startY;
						top = startY - iAxisDiff;

						int iXOrientedIncrement = (int)(iAxisDiff * dDevicePixelsAspectRatio);
						left = startX - iXOrientedIncrement;
						right = startX + iXOrientedIncrement;
					}
				} else {
					// In anchored mode, an edge crossing pins that edge, keeps the start point on
					// the opposite side, and derives the other dimension from the ratio, honoring
					// the drag direction.
					if (left < m_iMarginLeft - 1) {
						left = m_iMarginLeft - 1;
						right = startX;
						iXDistancePixels = right - left;///	update
						if (stopY < startY) {
							bottom = startY;
							top = bottom - (int)(iXDistancePixels / dDevicePixelsAspectRatio);
							iYDistancePixels = bottom - top;///	update
						} else {
							top = startY;
							bottom = top + (int)(iXDistancePixels / dDevicePixelsAspectRatio);
							iYDistancePixels = bottom - top;///	update
						}
					}
					// The bottom is taken from startY or stopY, whichever the drag direction makes
					// the lower edge, and the width is then re-derived from the new height.
					if (top < m_iMarginTop + 1) {
						top = m_iMarginTop + 1;
						if (stopY < startY) {
							bottom = startY;
						} else {
							bottom = stopY;
						}
						iYDistancePixels = bottom - top;///	update
						if (stopX < startX) {
							right = startX;
							left = right - (int)(iYDistancePixels * dDevicePixelsAspectRatio);
							iXDistancePixels = right - left;///	update
						} else {
							left = startX;
							right = left + (int)(iYDistancePixels * dDevicePixelsAspectRatio);
							iXDistancePixels = right - left;///	update
						}
					}
					if (m_ownerChart.ChartWidth - m_iMarginRight - 1 < right) {
						right = m_ownerChart.ChartWidth - m_iMarginRight - 1;
						left = startX;
						iXDistancePixels = right - left;///	update
						if (stopY < startY) {
							bottom = startY;
							top = (int)(bottom - iXDistancePixels / dDevicePixelsAspectRatio);
						} else {
							top = startY;
							bottom = (int)(top + iXDistancePixels / dDevicePixelsAspectRatio);
						}
						iYDistancePixels = bottom - top;///	update
					}
					// The bottom check is the last one; both of its branches end the method after
					// setting left and right from the new height.
					if (m_ownerChart.ChartHeight - m_iMarginBottom - 1 < bottom) {
						bottom = m_ownerChart.ChartHeight - m_iMarginBottom - 1;
						if (startY < stopY) {
							top = startY;
						} else {
							top = stopY;
						}
						iYDistancePixels = bottom - top;///	update
						if (startX < stopX) {
							left =  startX;
							right = (int)(left + iYDistancePixels * dDevicePixelsAspectRatio);
							return;
						} else {
							right = startX;
							left = (int)(right - iYDistancePixels * dDevicePixelsAspectRatio);
							return;
						}
					}
				}
			}
		}
		/// <summary>
		/// Computes pixel bounds for the dragged zoom rectangle per zoom mode, then clamps them to
		/// the Y axis segment (non-layered layout) and to the plot area when limiting is on. It
		/// returns true only in HorizontalAndVertical and Horizontal modes when stopX is not
		/// greater than startX. It dereferences m_zoomPanOptions and m_axisLayout, so both must be
		/// set.
		/// </summary>
		protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation(int startX, int stopX, int startY, int stopY,
			out int minX, out int maxX, out int minY, out int maxY)
		{
			bool bWorldXInverted = false;

			int iTopAxis = m_iMarginTop + 1;
			int iBottomAxis = m_ownerChart.ChartHeight - m_iMarginBottom - 1;
			int iLeftAxis = m_iMarginLeft + 1;
			int iRightAxis = m_ownerChart.ChartWidth - m_iMarginRight - 1;

			// Stays null in the modes that do not look up a Y axis, which skips the segment clamp
			// below.
			AxisY yAxisAny = null;///	only used to handle the special case to detect minY and maxY whenever there's no zoom about any of the axes or with aspect ratio 1:1

			if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical) {
				ChartTools.CalculateMinMax(startX, stopX, out minX, out maxX);
				// An X drag of zero width also counts as inverted.
				bWorldXInverted = stopX <= startX;

				ChartTools.CalculateMinMax(startY, stopY, out minY, out maxY);
				yAxisAny = FindYAxisAny(startY);
			} else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal) {
				ChartTools.CalculateMinMax(startX, stopX, out minX, out maxX);
				bWorldXInverted = stopX <= startX;

				// Horizontal mode spans the full height from the top margin.
				minY = m_iMarginTop;
				maxY = m_ownerChart.ChartHeight - m_iMarginBottom - 1;
			} else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical) {
				ChartTools.CalculateMinMax(startY, stopY, out minY, out maxY);
				yAxisAny = FindYAxisAny(startY);
				// With no Y axis at startY, the rectangle collapses vertically to a single row.
				if (yAxisAny == null) {
					///	avoid special case handling of minY, maxY
					maxY = minY;
				}

				minX = m_iMarginLeft;
				maxX = m_ownerChart.ChartWidth - m_iMarginRight - 1;
			} else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin) {
				// The X range is mirrored around the X zoom origin, and the Y range is mirrored
				// around the zoom origin of the Y axis found at startY.
				CalculateMinMaxAboutXYZoomOrigin(startX, stopX, out minX, out maxX);
				CalculateMinMaxAboutYZoomOrigin(startY, stopY, out minY, out maxY, out yAxisAny);
				///	no need to change bWorldXInverted (x-axis default remains)
			} else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin) {
				CalculateMinMaxAboutXYZoomOrigin(startX, stopX, out minX, out maxX);
				ChartTools.CalculateMinMax(startY, stopY, out minY, out maxY);
				///	no need to change bWorldXInverted (x-axis default remains)
			} else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin) {
				CalculateMinMaxAboutYZoomOrigin(startY, stopY, out minY, out maxY, out yAxisAny);
				ChartTools.CalculateMinMax(startX, stopX, out minX, out maxX);
				///	no need to change bWorldXInverted (x-axis default remains)
			} else {
				ChartTools.CalculateMinMax(startX, stopX, out minX, out maxX);
				ChartTools.CalculateMinMax(startY, stopY, out minY, out maxY);
				///	no need to change bWorldXInverted (x-axis default remains)
			}


			// In non-layered layout the Y bounds are kept inside the segment of the Y axis found
			// at startY.
			if (m_axisLayout.m_YAxesLayout != YAxesLayout.Layered && yAxisAny != null) {
				///	limit rectangle definition (drag and drop) within axis graph segment
				float fAxisTop, fAxisHeight;
				yAxisAny.GetGraphSegmentTopAndHeight(out fAxisTop, out fAxisHeight);
				if (minY < fAxisTop) {
					minY = (int)fAxisTop;
				}
				if (fAxisTop + fAxisHeight < maxY) {
					maxY = (int)(fAxisTop + fAxisHeight);
				}
			}

			// The plot-area bounds use a 1-pixel inset from every margin.
			if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph) {
				///	limit rectangle definition (drag and drop) within graph
				if (minX < iLeftAxis) {
					minX = iLeftAxis;
				}
				if (iRightAxis < maxX) {
					maxX = iRightAxis;
				}
				if (minY < iTopAxis) {
					minY = iTopAxis;
				}
				if (iBottomAxis < maxY) {
					maxY = iBottomAxis;
				}
			}
			return bWorldXInverted;
		}

		/// <summary>
		/// Mirrors the stop X around the X zoom-origin pixel; startX is used only when no reference
		/// axis exists. For example, origin 300 and stop 250 give 250..350, while stop 360 gives
		/// 240 after the swap, so the range is 240..360.
		/// </summary>
		private void CalculateMinMaxAboutXYZoomOrigin(int startX, int stopX, out int minX, out int maxX)
		{
			AxisX xAxis = RectangleZoom_FindXAxisForReference();
			if (xAxis != null) {
				int iCornerXCoordinate = (int)xAxis.ValueToCoord(xAxis.m_dZoomOrigin, true);
				minX = stopX;
				int iDiffX = iCornerXCoordinate - minX;
				maxX = iCornerXCoordinate + iDiffX;
				if (maxX < minX) {
					int iTemp = maxX;
					maxX = minX;
					minX = iTemp;
				}
			} else {
				ChartTools.CalculateMinMax(startX, stopX, out minX, out maxX);
			}
		}
		/// <summary>
		/// Y counterpart of the mirroring above. It also returns the axis found at startY, or null,
		/// in which case the plain min/max is used.
		/// </summary>
		private void CalculateMinMaxAboutYZoomOrigin(int startY, int stopY, out int minY, out int maxY, out AxisY yAxis)
		{
			yAxis = FindYAxisAny(startY);
			if (yAxis != null) {
				int iCornerYCoordinate = (int)yAxis.ValueToCoordinate(yAxis.m_dZoomOrigin);
				minY = stopY;
				int iDiffY = iCornerYCoordinate - minY;
				maxY = iCornerYCoordinate + iDiffY;
				if (maxY < minY) {
					int iTemp = maxY;
					maxY = minY;
					minY = iTemp;
				}
			} else {
				ChartTools.CalculateMinMax(startY, stopY, out minY, out maxY);
			}
		}
		/// <summary>
		/// Returns the first zoom-enabled visible X axis. If none is visible, it returns the first
		/// zoom-enabled hidden one, and null for a null list or when no axis has zooming enabled.
		/// </summary>
		private AxisX RectangleZoom_FindXAxisForReference()
		{
			AxisX axisBackup = null;
			IList<AxisX> lxa = m_listXAxes;
			foreach (AxisX axisX in lxa ?? Enumerable.Empty<AxisX>()) {
				if (axisX.m_bZoomingEnabled) {
					if (axisX.m_bVisible) {
						return axisX;
					} else if (axisBackup == null) {
						axisBackup = axisX;
					}
				}
			}
			return axisBackup;
		}

		/// <summary>
		/// In layered layout it prefers the first zoom-enabled visible axis and falls back to the
		/// first hidden one. Otherwise it returns the first zoom-enabled axis whose segment
		/// contains startY, or null, whatever the axis visibility.
		/// </summary>
		private AxisY FindYAxisAny(int startY)
		{
			AxisY axisBackup = null;
			IList<AxisY> lya = m_listYAxes;
			foreach (AxisY axisY in lya ?? Enumerable.Empty<AxisY>()) {
				if (axisY.m_bZoomingEnabled) {
					if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) {
						if (axisY.m_bVisible) {
							return axisY;
						} else if (axisBackup == null) {
							axisBackup = axisY;
						}
					} else {
						float fTop, fHeight;
						axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
						if (fTop <= startY && startY <= fTop + fHeight) {
							return axisY;
						}
					}
				}
			}
			return axisBackup;
		}

		/// <summary>
		/// Forwards zoom/pan feedback for the series to the legend box at the series' legend index.
		/// The index is not range-checked here.
		/// </summary>
		private void UpdateMinMaxForLegendBox(bool bShow, SeriesBaseXY series)
		{
			if (!(series == null || m_listLegendBoxes == null || m_listLegendBoxes.Count <= 0)) {
				m_listLegendBoxes[series.m_iLegendBoxIndex].ZoomAndPan_Feedback(bShow, series);
			}
		}

		/// <summary>
		/// Clamps a point into the plot area, 1 pixel inside each margin, and reports which side it
		/// was pushed back from. For example, left margin 40 and iX 10 give iX 41 with
		/// bMinXOutAtXAxis true.
		/// </summary>
		private void CalculateMinMaxFinalChecksToAvoidRectangleBeingOutOfBounds(ref int iX, ref int iY, out bool bMinXOutAtXAxis, out bool bMaxXOutAtXAxis, out bool bMinYOutAtYAxis, out bool bMaxYOutAtYAxis)
		{
			bMinXOutAtXAxis = bMaxXOutAtXAxis = bMinYOutAtYAxis = bMaxYOutAtYAxis = false;

			if (iX < m_iMarginLeft + 1) {
				iX = m_iMarginLeft + 1;
				bMinXOutAtXAxis = true;
			}
			if (iY < m_iMarginTop + 1) {
				iY = m_iMarginTop + 1;
				bMinYOutAtYAxis = true;
			}
			int iRightMargin = m_ownerChart.ChartWidth - m_iMarginRight;
			int iBottomMargin = m_ownerChart.ChartHeight - m_iMarginBottom;
			if (iRightMargin - 1 < iX) {
				iX = iRightMargin - 1;
				bMaxXOutAtXAxis = true;
			}
			if (iBottomMargin - 1 < iY) {
				iY = iBottomMargin - 1;
				bMaxYOutAtYAxis = true;
			}
		}

		private void CalculateMinMaxApplyDragAndDropIndicators(List<SeriesBaseXY> listSeriesAboutToBeDetachedFromDragAndDropIndicators, Band bandBeingNewlyUpdated, SeriesBaseXY seriesOriginalUnderMouse, UserInteractiveObject.InteractionState originalRectangleState)
		{
			// The band becomes the interacted object when nothing is being interacted with, or
			// when the band is resizing. A series it replaces is queued for detaching, without
			// duplicates.
			if ((m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse == null) ||
				(bandBeingNewlyUpdated.m_interactionState == UserInteractiveObject.InteractionState.Resize) ||
				(bandBeingNewlyUpdated.m_bResizeOuter))
			{
				///	new piece of object being interacted
				if (m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse != (object)bandBeingNewlyUpdated && m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse is SeriesBaseXY) {
					if (!listSeriesAboutToBeDetachedFromDragAndDropIndicators.Contains(
						m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse as SeriesBaseXY)) {
							listSeriesAboutToBeDetachedFromDragAndDropIndicators.Add(
								m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse as SeriesBaseXY);
					}
				}
				m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse = bandBeingNewlyUpdated;
			}

			// Every queued series except the one held in bandBeingInteractedByMouse is returned to
			// idle. Bands also lose their outer-resize flag.
			foreach (SeriesBaseXY item in listSeriesAboutToBeDetachedFromDragAndDropIndicators) {
				if ((object)item != bandBeingInteractedByMouse) {
					SetInteractiveObjectToIdle(item);

					if (item is Band) {
						(item as Band).m_bResizeOuter = false;
					}
				}
			}

			///	original rectangle cleanup
			if ((seriesOriginalUnderMouse != (SeriesBaseXY)bandBeingNewlyUpdated) && ((object)seriesOriginalUnderMouse != bandBeingInteractedByMouse)) {
				// The previous state is restored to the original rectangle state only if it was
				// not Idle.
				SetInteractiveObjectToIdle(seriesOriginalUnderMouse);
				if (seriesOriginalUnderMouse.m_previousInteractionState != UserInteractiveObject.InteractionState.Idle) {
					seriesOriginalUnderMouse.m_previousInteractionState = originalRectangleState;
				}
			}
		}

		/// <summary>
		/// Passes the mouse event to each Y axis and records any non-idle axis as the interacted
		/// object. While a series is dragged, it sets the cursor to show whether the series can be
		/// dropped. It returns true when the pointer is over an interacting axis or over a valid
		/// drop target.
		/// </summary>
		private bool MouseMove_UpdateAxisAndSeriesEvents(UserInteractiveDeviceEventArgs pressed, UserInteractiveDeviceEventType userInteractiveDeviceEventType, bool bDragOnRectangleZoom)
		{
			if ((object)m_ownerChart == null) {
				return false;
			}

			bool isOver = false;
			bool bDragDropSeries = false;
			bool bDragDropSeriesOutsideInterpolationAxis = false;
			IList<AxisY> lya = m_listYAxes;
			foreach (AxisY yAxis in lya ?? Enumerable.Empty<AxisY>()) {
				// The only axis skipped is the one held in bandBeingInteractedByMouse while that
				// axis is Idle.
				if (bandBeingInteractedByMouse != (object)yAxis || yAxis.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
					yAxis.PerformUserInteractiveDeviceEvent(pressed, userInteractiveDeviceEventType, ToDrag.YAxis, true, bDragOnRectangleZoom, false);
					if (m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse is SeriesBaseXY) {
						SeriesBaseXY ser = m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse as SeriesBaseXY;
						if (ser.m_interactionState == UserInteractiveObject.InteractionState.Drag) {
							// A valid drop target allows series drag-drop, stores values
							// StartFromBeginning and is not the series' own Y axis. Any other axis
							// marks the drag as outside. Both flags can build up over the loop,
							// and the valid one takes precedence below.
							if (yAxis.m_bAllowSeriesDragDrop && yAxis.m_storeAxisValuesType == AxisXYBase.StoreAxisValuesType.StartFromBeginning &&
								(object)yAxis != (object)ser.m_yAxis) {
									bDragDropSeries = true;
							} else {
								bDragDropSeriesOutsideInterpolationAxis = true;
							}
						}
					}
					// A later non-idle axis in the loop replaces an earlier one as the interacted
					// object.
					if (yAxis.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
						m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse = yAxis;
						isOver = true;
						if (yAxis.m_mouseHighlight != MouseOverHighlight.None || yAxis.m_interactionState == UserInteractiveObject.InteractionState.Drag) {
							///	also, set map to redraw
							if (m_map != null) {
								m_map.m_bDirtyFromMouseMove = true;
							}
						}
					}
				}
			}
			if (bDragDropSeries) {
				SetChartCursor(MouseCursors.Hand);
				isOver = true;
			} else if (bDragDropSeriesOutsideInterpolationAxis) {
				// The touch point, truncated to int, decides whether the pointer is still over the
				// chart.
				ElvaRo.RenderingDefinitions.Double2 touchCoordinates = m_ownerChart.touchCurrentPoint;
				int newTouchPositionX = (int)touchCoordinates.X;
				int newTouchPositionY = (int)touchCoordinates.Y;
				if (m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse is ConstantLine) {
					if (m_ownerChart.IsPositionOver(newTouchPositionX, newTouchPositionY)) {
						SetChartCursor(MouseCursors.HSplit);
					}
				} else if (m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse is Band) {
					if (m_ownerChart.IsPositionOver(newTouchPositionX, newTouchPositionY)) {
						(m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse as Band).SetProperCursor();
					}
				} else {
					UserInteractiveObject uio = m_mouseInteraction.UserInteractiveObject_BeingInteractedWithMouse as UserInteractiveObject;
					// A No cursor is set only if the cursor is not already No. A series gets it
					// only when its dragging is disabled; any other dragged object always gets it.
					if (uio != null && uio.m_interactionState == UserInteractiveObject.InteractionState.Drag && ((System.Windows.Forms.Control)m_ownerChart).Cursor != MouseCursors.No) {
						if ((object)uio is SeriesBaseXY) {
							if (((object)uio as SeriesBaseXY).m_bDisableDragging) {
								SetChartCursor(MouseCursors.No);
							}
						} else {
							SetChartCursor(MouseCursors.No);
						}
					}
				}
			}
			return isOver;
		}
		#endregion




	} ///	class ViewXY
} ///	namespace ElvaRo.WinForms.Charting.Views.ViewXY
