/*
 * Draws the X-axis side of the XY view and works out its layout: grids clipped to a graph segment,
 * annotations tied to one X axis, digital line series, and triangle masks built from a series'
 * clip areas. PrepareXAxesForPixelPlacement copies each visible axis's alignment settings into the
 * lmt* lists and then rewrites them for the chosen auto-placement mode.
 * CalculateMarginsAndAxisPositions sets the view margins and keeps the old ones when they move by
 * two pixels or less. RenderDigitalLines uses the grid rectangle that RenderXGrids stored in navbl
 * and the segment index it left in navbn.
 */
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElvaRo.RenderingEngines.Gdi;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		#region Method - RenderDigitalLineSeries
		#endregion

		#region Method - RenderXAxisGrids

		/// <summary>
		/// Render X-axis grids.
		/// </summary>
		/// <param name="iXAxisCount">Count of X-axis objects.</param>
		private void RenderXGrids(int iXAxisCount)
		{
			// Walks the first iXAxisCount axes, so the caller must not pass more than m_listXAxes
			// holds.
			for (int i = 0; i < iXAxisCount; i++) {
				AxisX axisX = m_viewXY.m_listXAxes[i];
				int iGridSegmentIndex = axisX.m_iGridSegmentIndex;
				bool bClipped = false;
				// Clips only when the axis's grid segment index names an existing segment;
				// otherwise navbl is not refreshed for this axis and its grid draws without a
				// clip.
				if (iGridSegmentIndex >= 0 && iGridSegmentIndex < m_viewXY.natqy.SegmentCount) {
					axisX.navbl = GetXGridRectangle(axisX);
					// The clip spans the grid rectangle horizontally and one segment vertically;
					// for example, a segment top of 50 and a bottom of 200 give a height of 150.
					RectangleRD gridBounds = new RectangleRD(axisX.navbl.Left, m_viewXY.natqy.SegmentTops[iGridSegmentIndex], axisX.navbl.Width, m_viewXY.natqy.SegmentBottoms[iGridSegmentIndex] - m_viewXY.natqy.SegmentTops[iGridSegmentIndex]);
					m_rd.SetClipRect(gridBounds);
					bClipped = true;
				}
				// Only a non-empty segment list is drawn per segment; otherwise the full min-max
				// range is drawn.
				if (axisX.navbq.yxkhn != null && 0 < axisX.navbq.yxkhn.Count) {
					// navbn is set before each DrawXGrid call so the draw code knows the current
					// segment; each segment draws over its own oqoio..oqoip range.
					for (int j = 0; j < axisX.navbq.yxkhn.Count; j++) {
						axisX.navbn = j;
						DrawXGrid(axisX, 0, 1, axisX.navbq.yxkhn[j].oqoio, axisX.navbq.yxkhn[j].oqoip, i, axisX.navbq.yxkhn[j]);
					}
				} else {
					// With no segments the whole axis counts as segment 0.
					axisX.navbn = 0;
					DrawXGrid(axisX, 0, 1, axisX.m_dMinimum, axisX.m_dMaximum, i, null);
				}
				// Resets the clip to empty so the next axis, or later drawing, is not confined to
				// this segment.
				if (bClipped) {
					m_rd.SetClipRect(RectangleRD.Empty);
				}
			}
		}
		#endregion
		#region Method - GetSegmentBoundsForXAxis

		/// <summary>
		/// Get rectangle where grids are drawn for this axis.
		/// </summary>
		/// <param name="xAxis">Axis (X) </param>
		/// <returns> Returns rectangle including grid area.</returns>
		private RectangleRD GetXGridRectangle(AxisX xAxis) {
			// Every axis gets the same rectangle, the view's natrc.
			return m_viewXY.natrc;
		}
		#endregion
		#region Method - XSegment

		/// <summary>
		/// XAxisSegment.
		/// </summary>
		/// <param name="xAxis"> X-Axis base.</param>
		/// <param name="minimum">Min value.</param>
		/// <param name="maximum">Max value.</param>
		/// <param name="iType">Type.</param>
		/// <param name="iIndex">Index.</param>
		/// <param name="rtBounds">Bounds.</param>
		/// <param name="bRenderBehindAxes">Render annotations that are behind axes.</param>
		/// <param name="bBehind">Render annotations that are behind series.</param>
		/// <param name="segment">Axis segment.</param>
		private void RenderAnnotationsXY(AxisX xAxis, double minimum, double maximum, int iType, int iIndex, RectangleRD rtBounds, bool bRenderBehindAxes, bool bBehind, Lcal segment = null)
		{
			// Process Annotations in a special way for faster layer grouping.
			m_listTextsDrawAnnotationsXY.Clear();
			// Each annotation in the view is re-parented to the view before it is filtered.
			foreach (AnnotationXY annotationXY in m_viewXY.m_listAnnotations) {
				if (annotationXY != null) {
					annotationXY.ChangeParentChartNode(m_viewXY);
				}
				// Only visible annotations bound to this X axis, whose behind-series and
				// behind-axes flags both match the requested layer, are drawn.
				if (!annotationXY.m_bVisible || annotationXY.natkp != xAxis || annotationXY.m_bBehind != bBehind || annotationXY.m_bRenderBehindAxes != bRenderBehindAxes) {
					continue;
				}
				// navgu is cleared so that only texts produced by this draw are batched below.
				annotationXY.navgu.Clear();
				// A non-empty returned rectangle means the annotation was drawn; layer-grouped
				// annotations pass their texts to the shared list, which is drawn in one batch
				// after the loop.
				if (DrawAnnotationXY(minimum, maximum, iType, iIndex, rtBounds, annotationXY, segment) != RectangleRD.Empty) {
					if (annotationXY.m_bLayerGrouping) {
						m_listTextsDrawAnnotationsXY.AddRange(annotationXY.navgu);
					}
					// m_listDrawedAnnotations gets each drawn annotation once, however many
					// segments or layers draw it.
					if (!m_listDrawedAnnotations.Contains(annotationXY)) {
						m_listDrawedAnnotations.Add(annotationXY);
					}
				}
			}
			m_rd.DrawRotatedStringBatch(m_listTextsDrawAnnotationsXY, false);
		}
		#endregion
		#region Method - GetClipAreaForSeriesCache

		/// <summary>
		/// Get clip area array.
		/// </summary>
		/// <param name="series">Series instance</param>
		/// <param name="minimum">X axis range min</param>
		/// <param name="maximum">X axis range max</param>
		/// <param name="fTop">Top pixel position.</param>
		/// <param name="fHeight">Height pixel count.</param>
		/// <returns>Returns merged clip area array.</returns>
		private DrawData GetClipAreaForSeriesCache(SeriesBaseXY series, double minimum, double maximum, float fTop, float fHeight) {
			// DetermineClipAreas fills naukf; a series with no clip area list or a missing X or Y
			// axis yields no draw data.
			series.DetermineClipAreas();
			if (series.naukf == null || series.natkp == null || series.natkq == null) {
				return null;
			}
			// Works on an array snapshot of naukf.
			ClipArea[] clipAreas = series.naukf.ToArray();
			int clipAreaCount = clipAreas.Length;
			if (clipAreaCount == 0) {
				return null;
			}
			_ = series.natkq.m_dMinimum;
			_ = series.natkq.m_dMaximum;
			// Sized for the worst case of two values per area; trimmed below to the values
			// actually kept.
			double[] xValues = new double[clipAreaCount * 2];
			int[] xMargins = new int[clipAreaCount * 2];
			double[] yValues = new double[clipAreaCount * 2];
			int[] yMargins = new int[clipAreaCount * 2];
			int xCount = 0;
			int yCount = 0;
			// The graph bounds are widened by one pixel on each side, so X bands cover the full
			// graph height and Y bands the full width.
			float fGraphTop = m_viewXY.natrb.Top - 1f;
			float fGraphBottom = m_viewXY.natrb.Bottom + 1f;
			float fGraphLeft = m_viewXY.natrb.Left - 1f;
			float fGraphRight = m_viewXY.natrb.Right + 1f;
			for (int i = 0; i < clipAreaCount; i++) {
				double dBegin = clipAreas[i].m_Begin;
				double dEnd = clipAreas[i].m_End;
				ClipDirection clipDirection = clipAreas[i].m_ClipDirection;
				int marginPixels = clipAreas[i].MarginPixels;
				if (clipDirection == ClipDirection.X) {
					// An X area is skipped only when both ends lie below minimum or both lie above
					// maximum. With a range of 0..10, the area 12..15 is skipped, while -5..3 and
					// -5..20 are kept.
					if ((!(dBegin < minimum) || !(dEnd < minimum)) && (!(dBegin > maximum) || !(dEnd > maximum))) {
						xMargins[xCount] = marginPixels;
						xValues[xCount++] = dBegin;
						xMargins[xCount] = marginPixels;
						xValues[xCount++] = dEnd;
					}
				} else if (clipDirection == ClipDirection.Y) {
					// Y areas are kept without any range test.
					yMargins[yCount] = marginPixels;
					yValues[yCount++] = dBegin;
					yMargins[yCount] = marginPixels;
					yValues[yCount++] = dEnd;
				}
			}
			float[] xCoords = null;
			float[] yCoords = null;
			// Each kept begin/end pair becomes one rectangle of six vertices, that is two
			// triangles; two X areas and one Y area give (4 + 2) / 2 * 6 = 18 vertices.
			RenderingDefinitions.PointFloat[] vertices = new RenderingDefinitions.PointFloat[(xCount + yCount) / 2 * 6];
			int vertexIndex = 0;
			if (xCount > 0) {
				// Trims the arrays so ValuesToCoordsPx converts only the kept values.
				if (xCount != clipAreaCount * 2) {
					Array.Resize(ref xValues, xCount);
					Array.Resize(ref xMargins, xCount);
				}
				xCoords = series.natkp.ValuesToCoordsPx(xValues, minimum, maximum);
				for (int j = 0; j < xCount; j += 2) {
					float margin = xMargins[j];
					float fLeft;
					float fRight;
					// The endpoints are ordered by pixel so a reversed axis still yields left <
					// right, and the margin widens both sides: pixels 300 and 120 with margin 4
					// give 116..304.
					if (xCoords[j] < xCoords[j + 1]) {
						fLeft = xCoords[j];
						fLeft -= margin;
						fRight = xCoords[j + 1];
						fRight += margin;
					} else {
						fLeft = xCoords[j + 1];
						fLeft -= margin;
						fRight = xCoords[j];
						fRight += margin;
					}
					// Clamping keeps far off-screen values within ±1e6 pixels.
					ClampPixelRange(ref fLeft, ref fRight);
					// Bands with no width after clamping add no vertices.
					if (fRight > fLeft) {
						// Two triangles: (left, top), (right, top), (right, bottom), then (left,
						// top), (right, bottom), (left, bottom).
						vertices[vertexIndex].X = fLeft;
						vertices[vertexIndex++].Y = fGraphTop;
						vertices[vertexIndex].X = fRight;
						vertices[vertexIndex++].Y = fGraphTop;
						vertices[vertexIndex].X = fRight;
						vertices[vertexIndex++].Y = fGraphBottom;
						vertices[vertexIndex].X = fLeft;
						vertices[vertexIndex++].Y = fGraphTop;
						vertices[vertexIndex].X = fRight;
						vertices[vertexIndex++].Y = fGraphBottom;
						vertices[vertexIndex].X = fLeft;
						vertices[vertexIndex++].Y = fGraphBottom;
					}
				}
			}
			if (yCount > 0) {
				if (yCount != clipAreaCount * 2) {
					Array.Resize(ref yValues, yCount);
					Array.Resize(ref yMargins, yCount);
				}
				// Y values are mapped into the segment top and height passed in by the caller.
				yCoords = series.natkq.CreateCoordinates(yValues, fTop, fHeight, false);
				for (int k = 0; k < yCount; k += 2) {
					float margin = yMargins[k];
					float fLow;
					float fHigh;
					// The ends are ordered and widened by the margin, just as for X bands.
					if (yCoords[k] < yCoords[k + 1]) {
						fLow = yCoords[k] - margin;
						fHigh = yCoords[k + 1] + margin;
					} else {
						fLow = yCoords[k + 1] - margin;
						fHigh = yCoords[k] + margin;
					}
					ClampPixelRange(ref fLow, ref fHigh);
					if (fHigh > fLow) {
						vertices[vertexIndex].X = fGraphLeft;
						vertices[vertexIndex++].Y = fLow;
						vertices[vertexIndex].X = fGraphRight;
						vertices[vertexIndex++].Y = fLow;
						vertices[vertexIndex].X = fGraphRight;
						vertices[vertexIndex++].Y = fHigh;
						vertices[vertexIndex].X = fGraphLeft;
						vertices[vertexIndex++].Y = fLow;
						vertices[vertexIndex].X = fGraphRight;
						vertices[vertexIndex++].Y = fHigh;
						vertices[vertexIndex].X = fGraphLeft;
						vertices[vertexIndex++].Y = fHigh;
					}
				}
			}
			// The array is empty when no X or Y area was kept.
			if (vertices.Length == 0) {
				return null;
			}
			DrawData ttsp = null;
			// The renderer fills ttsp with triangle draw data built from the vertices.
			m_rd.MakeTriangleDrawData(ref ttsp, vertices, -1, true);
			return ttsp;
		}
		/// <summary>
		/// Clamps each end into [-1e6, 1e6] on its own and does not reorder them: -3e6 and 5 become
		/// -1e6 and 5.
		/// </summary>
		private void ClampPixelRange(ref float fStart, ref float fEnd) {
			if (fStart < -1E+06f) {
				fStart = -1E+06f;
			}
			if (fStart > 1E+06f) {
				fStart = 1E+06f;
			}
			if (fEnd < -1E+06f) {
				fEnd = -1E+06f;
			}
			if (fEnd > 1E+06f) {
				fEnd = 1E+06f;
			}
		}
		#endregion
		#region Method - Functions for fine-tuning the placement of "bottom" axes.
		/// <summary>
		/// Moves labels and both tick styles to the far side and aligns the axis to the bottom.
		/// Title and units are set to Top only when title auto-placement is on. Any null title,
		/// units or tick style is skipped.
		/// </summary>
		private void PlaceAxisAtBottom(AxisX xAxis, bool bTitleAutoplacement) {
			if (bTitleAutoplacement) {
				if (xAxis.m_title != null) {
					xAxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
				}
				if (xAxis.m_units != null) {
					xAxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
				}
			}
			xAxis.m_enumLabelsPos = Alignment.Far;
			xAxis.m_enumAlignment = AlignmentVertical.Bottom;
			if (xAxis.m_majorTickStyle != null) {
				xAxis.m_majorTickStyle.m_enumAlignment = Alignment.Far;
			}
			if (xAxis.m_minorTickStyle != null) {
				xAxis.m_minorTickStyle.m_enumAlignment = Alignment.Far;
			}
		}
		#endregion
		#region Method - Functions for fine-tuning the placement of "top" axes.
		/// <summary>
		/// Mirror of PlaceAxisAtBottom: near side, top alignment, and titles set to Bottom.
		/// </summary>
		private void PlaceAxisAtTop(AxisX xAxis, bool bTitleAutoplacement) {
			if (bTitleAutoplacement) {
				if (xAxis.m_title != null) {
					xAxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
				}
				if (xAxis.m_units != null) {
					xAxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
				}
			}
			xAxis.m_enumLabelsPos = Alignment.Near;
			xAxis.m_enumAlignment = AlignmentVertical.Top;
			if (xAxis.m_majorTickStyle != null) {
				xAxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
			}
			if (xAxis.m_minorTickStyle != null) {
				xAxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
			}
		}
		#endregion
		#region Method - Prepare X Axes For Pixel Placement
		private int PrepareXAxesForPixelPlacement() {
			// Do some automatic pixel-level placement postprocessing for the axes if turned on.
			bool bXAxisTitleAutoplacement = false;
			XAxisAutoPlacement xaxisAutoPlacement = XAxisAutoPlacement.Off;
			// lmtld is set whenever a layout exists; in Off mode it is overwritten with the title
			// auto-placement flag.
			if (m_viewXY.m_axisLayout != null) {
				lmtld = true;
				xaxisAutoPlacement = m_viewXY.m_axisLayout.m_XAxisAutoPlacement;
				bXAxisTitleAutoplacement = m_viewXY.m_axisLayout.m_bXAxisTitleAutoplacement;
			}
			// The lists are cleared on every call, so they hold only this pass's visible axes.
			lmtkt.Clear();
			lmtkv.Clear();
			lmtkw.Clear();
			lmtkx.Clear();
			lmtky.Clear();
			lmtkz.Clear();
			lmtla.Clear();
			int count;
			{
				count = ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0);
				for (int i = 0; i < count; i++) {
					AxisX axisX = m_viewXY.m_listXAxes[i];
					if (axisX.m_bVisible) {
						// These values are read before the placement steps below rewrite them.
						// lmtkt and lmtkv get an entry for each visible axis, while the other
						// lists skip axes whose title, units or tick style is null, so their
						// indexes need not match lmtkt.
						lmtkt.Add(axisX);
						lmtkv.Add(axisX.m_enumLabelsPos);
						if (axisX.m_title != null) {
							lmtkw.Add(axisX.m_title.m_enumVertAlign);
						}
						if (axisX.m_units != null) {
							lmtkx.Add(axisX.m_units.m_enumVertAlign);
						}
						lmtky.Add(axisX.m_enumAlignment);
						if (axisX.m_majorTickStyle != null) {
							lmtkz.Add(axisX.m_majorTickStyle.m_enumAlignment);
						}
						if (axisX.m_minorTickStyle != null) {
							lmtla.Add(axisX.m_minorTickStyle.m_enumAlignment);
						}
					}
				}
			}
			// The count returned is the number of visible axes, not of all axes.
			int visibleCount = lmtkt.Count;
			switch (xaxisAutoPlacement) {
			// Off leaves every axis as configured.
			case XAxisAutoPlacement.Off:
				lmtld = bXAxisTitleAutoplacement;
				break;
			case XAxisAutoPlacement.AllBottom:
				for (int j = 0; j < visibleCount; j++) {
					PlaceAxisAtBottom(lmtkt[j], bXAxisTitleAutoplacement);
				}
				break;
			case XAxisAutoPlacement.AllTop:
				for (int k = 0; k < visibleCount; k++) {
					PlaceAxisAtTop(lmtkt[k], bXAxisTitleAutoplacement);
				}
				break;
			// Alternates by position among visible axes: 0, 2 and 4 go to the bottom, 1 and 3 to
			// the top.
			case XAxisAutoPlacement.BottomThenTop: {
				bool bBottom = true;
				for (int n = 0; n < visibleCount; n++) {
					if (bBottom) {
						PlaceAxisAtBottom(lmtkt[n], bXAxisTitleAutoplacement);
					} else {
						PlaceAxisAtTop(lmtkt[n], bXAxisTitleAutoplacement);
					}
					bBottom = !bBottom;
				}
				break;
			}
			// Starts at the top: 0 and 2 go to the top, 1 and 3 to the bottom.
			case XAxisAutoPlacement.TopThenBottom: {
				bool bBottom = false;
				for (int l = 0; l < visibleCount; l++) {
					if (bBottom) {
						PlaceAxisAtBottom(lmtkt[l], bXAxisTitleAutoplacement);
					} else {
						PlaceAxisAtTop(lmtkt[l], bXAxisTitleAutoplacement);
					}
					bBottom = !bBottom;
				}
				break;
			}
			case XAxisAutoPlacement.Explicit:
				for (int m = 0; m < visibleCount; m++) {
					// Any explicit side other than Bottom places the axis at the top.
					if (lmtkt[m].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom) {
						PlaceAxisAtBottom(lmtkt[m], bXAxisTitleAutoplacement);
					} else {
						PlaceAxisAtTop(lmtkt[m], bXAxisTitleAutoplacement);
					}
				}
				break;
			}
			return visibleCount;
		}
		#endregion

		#region Method - CalculateMargins

		/// <summary>
		/// Calculate margins and axis positions.
		/// Changes of at most two pixels are ignored to avoid jitter.
		/// </summary>
		/// <returns>Returns true if margins changed and the view was updated</returns>
		private bool CalculateMarginsAndAxisPositions(bool bFlag) {
			// Returns false, leaving the margins unchanged, when there is no view or no X or Y
			// axis.
			if (m_viewXY == null) {
				return false;
			}
			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listYAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes.Count < 1) {
				return false;
			}
			AxisLayout axisLayout = m_viewXY.m_axisLayout;
			bool autoAdjustMargins = false;
			// The axis gap defaults to 5 pixels when the view has no axis layout.
			float axisGap = 5f;
			if (axisLayout != null) {
				axisLayout.ChangeParentChartNode(m_viewXY);
				axisGap = (float) axisLayout.m_dAutoAdjustAxisGap;
				autoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
				YAxesLayout yAxesLayout = axisLayout.m_YAxesLayout;
			}
			// lmtkp, lmtkq, lmtkr and lmtks hold the left, top, right and bottom margins from the
			// previous call and serve as the baseline for the change checks.
			int iOldLeftMargin = lmtkp;
			int iOldRightMargin = lmtkr;
			int iOldTopMargin = lmtkq;
			int iOldBottomMargin = lmtks;
			int iLeftMargin = lmtkp;
			int iTopMargin = lmtkq;
			int iRightMargin = lmtkr;
			int iBottomMargin = lmtks;
			bool autoAdjustVertical = autoAdjustMargins;
			// With auto-adjust on and a data cursor that is hidden or shows no labels, top and
			// bottom start from 0 and are not auto-adjusted.
			if (m_viewXY.m_dataCursor != null && (!m_viewXY.m_dataCursor.m_bVisible || !m_viewXY.m_dataCursor.m_bShowLabels) && autoAdjustMargins) {
				iTopMargin = iBottomMargin = 0;
				autoAdjustVertical = false;
			}
			// The user's margins are loaded into the working fields before the X step computes new
			// values.
			m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
			m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
			m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
			m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;
			bool bHorizontalAdjusted = CalculateXAxisMargins(axisLayout, autoAdjustMargins, axisGap, ref iLeftMargin, ref iRightMargin, ref iTopMargin, ref iBottomMargin, autoAdjustVertical);
			// Top and bottom are stored before PreUpdateMargins and the Y-axis steps, so those see
			// the new vertical space.
			lmtkq = iTopMargin;
			lmtks = iBottomMargin;
			m_viewXY.m_iMarginTop = iTopMargin;
			m_viewXY.m_iMarginBottom = iBottomMargin;
			bool bRecalculateClippingBounds = m_viewXY.PreUpdateMargins();
			RecalculateYAxisGaps(bFlag);
			CalculateYAxisMargins(axisLayout, autoAdjustMargins, ref iLeftMargin, ref iRightMargin, autoAdjustVertical, false);
			// Left and right are reverted only when the X step reported an adjustment. A move from
			// 60 to 61 on the left and from 40 to 41 on the right totals 2 and is undone, while a
			// move from 60 to 63 totals 3 and is kept.
			if (bHorizontalAdjusted) {
				int leftChange = iLeftMargin - iOldLeftMargin;
				int rightChange = iRightMargin - iOldRightMargin;
				int horizontalChange = Math.Abs(leftChange) + Math.Abs(rightChange);
				if (0 < horizontalChange && horizontalChange <= 2) {
					iLeftMargin = iOldLeftMargin;
					iRightMargin = iOldRightMargin;
				}
			}
			int verticalChange = Math.Abs(iTopMargin - iOldTopMargin) + Math.Abs(iBottomMargin - iOldBottomMargin);
			// Undoing a small vertical change also cancels the clipping recalculation requested by
			// PreUpdateMargins.
			if (0 < verticalChange && verticalChange <= 2) {
				iTopMargin = iOldTopMargin;
				iBottomMargin = iOldBottomMargin;
				bRecalculateClippingBounds = false;
			}
			lmtkp = iLeftMargin;
			lmtkq = iTopMargin;
			lmtkr = iRightMargin;
			lmtks = iBottomMargin;
			m_viewXY.m_iMarginLeft = iLeftMargin;
			m_viewXY.m_iMarginTop = iTopMargin;
			m_viewXY.m_iMarginBottom = iBottomMargin;
			m_viewXY.m_iMarginRight = iRightMargin;
			// With no margin change and no clipping recalculation, the draw data stays valid and
			// nothing is invalidated.
			if (!bRecalculateClippingBounds && iLeftMargin == iOldLeftMargin && iRightMargin == iOldRightMargin && iTopMargin == iOldTopMargin && iBottomMargin == iOldBottomMargin) {
				return false;
			}
			m_viewXY.InvalidateDrawData(false);
			return true;
		}
		#endregion

		/// <summary>
		/// Render a digital lines belonging to an axis.
		/// </summary>
		/// <param name="xAxis">Axis (X) </param>
		/// <param name="minimum">Min value.</param>
		/// <param name="maximum">Max value.</param>
		/// <param name="iType">Type.</param>
		/// <param name="iIndex">Index.</param>
		/// <param name="bSecondary">Render with the secondary rendering context.</param>
		private void RenderDigitalLines(AxisX xAxis, double minimum, double maximum, int iType, int iIndex, bool bSecondary = false)
		{
			// Returns without drawing when there are no digital line series or none on this X
			// axis.
			if (m_viewXY.m_listDigitalLineSeries == null) {
				return;
			}
			int seriesOnAxisCount = 0;
			for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++) {
				if (m_viewXY.m_listDigitalLineSeries[i].natkp == xAxis) {
					seriesOnAxisCount++;
				}
			}
			if (seriesOnAxisCount == 0) {
				return;
			}
			bool bUsesVisibilityConnect = false;
			// Series are updated on the primary context m_rd, or on lmtlq when bSecondary is set;
			// a false result stops rendering for this axis.
			if (!m_viewXY.UpdateXYSeries<BlockSeriesBase>(minimum, maximum, (!bSecondary) ? ((IDisposable)m_rd) : ((IDisposable)lmtlq), iType, iIndex, ChartExtensions.DigitalLineToBlockSeries(m_viewXY.m_listDigitalLineSeries), out bUsesVisibilityConnect, out _)) {
				return;
			}
			// The clip starts from the segment bounds in navbu and is intersected with the grid
			// rectangle navbl when iType is 0, otherwise with navbm.
			RectangleRD clippingBounds = xAxis.navbu.oqoit;
			if (iType == 0) {
				clippingBounds.Intersect(xAxis.navbl);
			} else {
				clippingBounds.Intersect(xAxis.navbm);
			}
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null) {
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// Anti-aliasing is turned on for the chosen context and turned off again at the end.
			if (bSecondary) {
				lmtlq.dyclz(true);
			} else {
				m_rd.EnableAntiAlias(true);
			}
			int count = m_viewXY.m_listDigitalLineSeries.Count;
			// The parallel and sequential branches apply the same filter and call PrepareDrawData
			// for each matching series.
			if (m_viewXY.m_bUseMultithreadingForBlockSeries && 0 < count) {
				Parallel.For(0, count, SM.DefaultParallelOptions, delegate(int i) {
					DigitalLineSeries digitalLineSeries = m_viewXY.m_listDigitalLineSeries[i];
					if (digitalLineSeries.m_bVisible && digitalLineSeries.m_iAssignXAxisIndex >= 0 && digitalLineSeries.m_iAssignYAxisIndex >= 0 && digitalLineSeries.natkq != null && digitalLineSeries.natkp != null && digitalLineSeries.natkp == xAxis) {
						digitalLineSeries.PrepareDrawData(minimum, maximum, iType, iIndex);
					}
				});
			} else {
				for (int j = 0; j < count; j++) {
					DigitalLineSeries digitalLineSeries = m_viewXY.m_listDigitalLineSeries[j];
					if (digitalLineSeries.m_bVisible && digitalLineSeries.m_iAssignXAxisIndex >= 0 && digitalLineSeries.m_iAssignYAxisIndex >= 0 && digitalLineSeries.natkq != null && digitalLineSeries.natkp != null && digitalLineSeries.natkp == xAxis) {
						digitalLineSeries.PrepareDrawData(minimum, maximum, iType, iIndex);
					}
				}
			}
			if (!bSecondary) {
				m_rd.PrepareRenderRectangles();
			}
			// The six lists are parallel: index n in each belongs to the same series.
			List<double[,]> dataList = new List<double[,]>(count);
			List<ColorRD> colorList = new List<ColorRD>(count);
			List<double[]> parameterList = new List<double[]>(count);
			List<RectType[]> pointList = new List<RectType[]>(count);
			List<RectangleRD> boundsList = new List<RectangleRD>(count);
			List<DrawData> clipList = new List<DrawData>(count);
			// Clipping is handled separately only on the secondary context when the destination is
			// not an SVG file.
			bool bSeparateClip = bSecondary && !(m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
			int seriesIndex = -1;
			// Series are taken by ZIndex when m_bApplyZIndex is set, otherwise in list order;
			// seriesIndex counts positions in that order, skipped series included.
			foreach (DigitalLineSeries series in m_viewXY.m_bApplyZIndex ? m_viewXY.m_listDigitalLineSeries.OrderBy((DigitalLineSeries s) => s.ZIndex).ToList() : m_viewXY.m_listDigitalLineSeries) {
				seriesIndex++;
				if (!series.m_bVisible || series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0) {
					continue;
				}
				AxisY yAxis = series.natkq;
				if (yAxis == null || series.natkp == null || series.natkp != xAxis) {
					continue;
				}
				bool bHasData = series.inhwj(minimum, maximum);
				// A series with naubo below 1 and no data in minimum..maximum is skipped.
				if (series.naubo < 1 && !bHasData) {
					continue;
				}
				// The segment is the one RenderXGrids left selected in navbn.
				Lcal segment = xAxis.navbq.yxkhn[xAxis.navbn];
				RectangleRD segmentBounds = segment.oqoit;
				int segmentCount = xAxis.navbq.yxkhn.Count;
				if (0 <= xAxis.navbn && xAxis.navbn < segmentCount) {
					segmentBounds.Intersect(clippingBounds);
				}
				yAxis.GetGraphSegmentTopAndHeight(out var fTop, out var fHeight);
				RectangleRD seriesBounds = CreateClipRectForBlockSeries(xAxis, iType, clippingBounds, yAxesLayout, series, segment, segmentCount, fTop, fHeight);
				// A series whose clip rectangle has no width is skipped.
				if (seriesBounds.Width <= 0f) {
					continue;
				}
				// When visibility connect is used, each series is drawn right away inside its own
				// clip; otherwise the lists are filled and drawn in one call after the loop.
				if (bUsesVisibilityConnect) {
					if (bSecondary) {
						lmtlq.dycla(seriesBounds);
					} else {
						m_rd.SetClipRect(seriesBounds);
					}
				}
				boundsList.Add(seriesBounds);
				if (bUsesVisibilityConnect && bSeparateClip) {
					lmtlq.dycla(seriesBounds);
				}
				DrawData clipArea = null;
				if (series.m_aClipAreas != null) {
					// The primary context gets triangle draw data from GetClipAreaForSeriesCache,
					// the secondary one GDI draw data. In per-series mode the areas are written
					// into the stencil and then disposed, so clipList gets null.
					clipArea = ((!bSecondary) ? GetClipAreaForSeriesCache(series, minimum, maximum, fTop, fHeight) : MakeClipAreasDrawDataGdi(series, minimum, maximum, fTop, fHeight));
					if (bUsesVisibilityConnect) {
						if (bSecondary) {
							lmtlq.dycmc(lmtfs);
							lmtlq.dycka(m_ddFillChartStencilGDI);
							lmtlq.dyckf(clipArea as DrawDataGdi);
							lmtlq.dycke();
							object clipObject = clipArea;
							DrawData.DisposeAndNull(ref clipObject);
						} else {
							m_rd.ClearStencil(lmtfs, 0);
							m_rd.DrawDataAsStencil(lmtke);
							m_rd.ClearDataFromStencil(clipArea);
						}
						DrawData.DisposeAndNull(ref clipArea);
					}
				} else {
					// Without clip areas the cached list naukf is cleared.
					series.naukf = null;
				}
				clipList.Add(clipArea);
				if (bSecondary && bUsesVisibilityConnect && !bSeparateClip) {
					lmtlq.dycla(seriesBounds);
				}
				ColorRD vfPaletteColor = series.natja;
				double dLineWidth = series.m_dLineWidth;
				// Highlighting adds 2 to the line width, so 1.5 becomes 3.5. Blink mode uses
				// lmtcd, sets natjj and counts the blink in lmtcq; other modes use thaxx.
				if (series.IsHighlighted()) {
					if (series.m_mouseHighlight == Highlight.Blink) {
						series.natjj = true;
						lmtcq++;
						vfPaletteColor = lmtcd;
					} else {
						vfPaletteColor = series.thaxx;
					}
					dLineWidth += 2.0;
				}
				// Nine values per series, in the order the renderer reads them.
				parameterList.Add(new double[9]
				{
					minimum,
					series.nauce,
					series.naubu,
					series.natkq.m_dMinimum - series.m_dOffset,
					series.naucf,
					series.naubv,
					series.nauay,
					series.naubo,
					dLineWidth
				});
				dataList.Add(series.naubk);
				pointList.Add(series.m_segmentKinds);
				colorList.Add(vfPaletteColor);
				// Draws this series, restores the axis clip, turns off anti-aliasing and the
				// stencil if it was used, and draws event markers. The lists are then cleared, so
				// the next series starts empty.
				if (bUsesVisibilityConnect) {
					if (bSecondary) {
						lmtlq.dycmg(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, m_ddFillChartStencilGDI, ref m_viewXY.natqn, bSeparateClip, seriesIndex);
						lmtlq.dycla(clippingBounds);
						lmtlq.dyclz(false);
						if (series.m_aClipAreas != null) {
							lmtlq.dyckg();
						}
					} else {
						m_rd.RenderRectangles(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, lmtke, ref m_viewXY.natqn, seriesIndex);
						m_rd.SetClipRect(clippingBounds);
						m_rd.EnableAntiAlias(false);
						if (series.m_aClipAreas != null) {
							m_rd.DisableStencil();
						}
					}
					if (bSecondary) {
						DrawSeriesEventMarkers(minimum, maximum, series, iType);
					} else {
						DrawSeriesEventMarkers(minimum, maximum, series, iType, iIndex);
					}
					dataList.Clear();
					colorList.Clear();
					parameterList.Clear();
					pointList.Clear();
					boundsList.Clear();
					clipList.Clear();
				}
			}
			// In batch mode all series are drawn in one call, with -1 as the series index.
			if (!bUsesVisibilityConnect) {
				if (bSecondary) {
					lmtlq.dycmg(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, m_ddFillChartStencilGDI, ref m_viewXY.natqn, bSeparateClip, -1);
				} else {
					m_rd.RenderRectangles(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, lmtke, ref m_viewXY.natqn, -1);
				}
			}
			// The clip, anti-aliasing and, on the primary context, the cull mode are reset for
			// later drawing.
			if (bSecondary) {
				lmtlq.dycla(RectangleRD.Empty);
				lmtlq.dyclz(false);
			} else {
				m_rd.SetClipRect(RectangleRD.Empty);
				m_rd.EnableAntiAlias(false);
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
			}
		}
	}
}
