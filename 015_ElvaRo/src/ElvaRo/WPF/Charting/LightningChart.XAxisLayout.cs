/*
 * Lays out the X axes and plot margins of an XY chart and builds filled triangle geometry for a
 * series' clip areas. UpdateXYMargins drives the layout: it resets the view margins, has
 * LayoutXAxes choose each visible X axis's side, measure it and position it, then lets the Y axes
 * and tick offsets be updated before left and right margins are arranged. LayoutXAxes depends on
 * ApplyXAxisAutoPlacement running first, since that fills rbjfb with the visible axes and sets the
 * count stored in rbjfj. The lists rbjfb (axes) and rbjfc (measured sizes) and the array rbjfk
 * (positions written by PositionXAxes) share the same index per axis. CreateClipAreaData stands
 * apart from the layout and turns a series' clip ranges into rectangles spanning the graph.
 */
using System;


using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using static ElvaRo.WPF.Charting.SeriesXY.PointLineSeries;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Builds one triangle draw-data object covering every clip area of the series, or returns
		/// null when the series has no clip areas or lacks an axis. X ranges become vertical bands
		/// spanning the graph height; Y ranges become horizontal bands spanning its width.
		/// </summary>
		private global::ElvaRo.RenderingEngine.DrawData CreateClipAreaData(SeriesBaseXY series, double dXMin, double dXMax,
		  float fYStart, float fYEnd)
		{
			// The internal clip list is refreshed before it is read, so the ranges reflect the
			// series' current settings.
			series.UpdateInternalClipAreaList();
			if (series.m_aClipAreasInternal == null || series.m_axisX == null ||
			  series.m_axisY == null)
				return null;

			ClipArea[] areas = series.m_aClipAreasInternal.ToArray();
			int iNumClipAreas = areas.Length;
			if (iNumClipAreas == 0)
				return null;

			_ = series.m_axisY.m_dMinimum;
			_ = series.m_axisY.m_dMaximum;

			// Each clip area yields two critical values (begin and end), so the arrays are sized
			// for two entries per area, with a margin stored alongside each value.
			double[] adCritsX = new double[iNumClipAreas* 2];
			int[] aiMarginsX = new int[iNumClipAreas * 2];
			double[] adCritsY = new double[iNumClipAreas * 2];
			int[] aiMarginsY = new int[iNumClipAreas * 2];
			int iNumCritsX = 0;
			int iNumCritsY = 0;
			double dCritMin, dCritMax;
			// The graph rectangle is widened by one pixel on each side so the bands reach slightly
			// past the edges.
			float fGraphTop = m_viewXY.rbluo.Top - 1f;
			float fGraphBottom = m_viewXY.rbluo.Bottom + 1f;
			float fGraphLeft = m_viewXY.rbluo.Left - 1f;
			float fGraphRight = m_viewXY.rbluo.Right + 1f;
			for (int w = 0; w < iNumClipAreas; w++)
			{
				dCritMin = areas[w].m_Begin;
				dCritMax = areas[w].m_End;
				ClipDirection enumDerection = areas[w].m_ClipDirection;
				int iMargin = areas[w].MarginPixels;

				// X.
				if (enumDerection == ClipDirection.X)
				{
					// An X range is kept unless both ends lie on the same side outside [dXMin,
					// dXMax]. With dXMin = 0 and dXMax = 10, a range 12..15 is skipped while -5..3
					// is kept. Y ranges are not filtered this way.
					if (!(dCritMin < dXMin && dCritMax < dXMin))
					{
						if (!(dCritMin > dXMax && dCritMax > dXMax))
						{
							aiMarginsX[iNumCritsX] = iMargin;
							adCritsX[iNumCritsX++] = dCritMin;
							aiMarginsX[iNumCritsX] = iMargin;
							adCritsX[iNumCritsX++] = dCritMax;
						}
					}
				}
				else if (enumDerection == ClipDirection.Y)
				{
					aiMarginsY[iNumCritsY] = iMargin;
					adCritsY[iNumCritsY++] = dCritMin;
					aiMarginsY[iNumCritsY] = iMargin;
					adCritsY[iNumCritsY++] = dCritMax;
				}
			} // for (int w = 0; w < iNumClipAreas; w++)

			// Get pixel locations.

			float[] afM0x = null;
			float[] afM0y = null;
			// Six points per kept area: two triangles of three vertices form each rectangle.
			PointFloat[] areaPnts = new PointFloat[(iNumCritsX + iNumCritsY) / 2 * 6];
			int iAreaPointIndex = 0;

			if (iNumCritsX > 0)
			{
				// The arrays are trimmed when some X areas were skipped, so the coordinate
				// conversion only sees pairs that are in use.
				if (iNumCritsX != iNumClipAreas * 2)
				{
					Array.Resize(ref adCritsX, iNumCritsX);
					Array.Resize(ref aiMarginsX, iNumCritsX);
				}

				// X values are converted to pixel positions within the visible range dXMin..dXMax.
				afM0x = series.m_axisX.ValuesToCoordsPx(adCritsX, dXMin, dXMax);

				for (int bb = 0; bb < iNumCritsX; bb += 2)
				{
					int iMargins = aiMarginsX[bb];
					float fFirstX, fSecondX;
					// The two ends may map in either order, for example on a reversed axis, so the
					// smaller pixel becomes the left edge before the margin widens the band.
					// Pixels 120 and 80 with a margin of 3 give 77 and 123.
					if (afM0x[bb] < afM0x[bb + 1])
					{
						fFirstX = afM0x[bb];
						fFirstX -= iMargins;
						fSecondX = afM0x[bb + 1];
						fSecondX += iMargins;
					}
					else
					{
						fFirstX = afM0x[bb + 1];
						fFirstX -= iMargins;
						fSecondX = afM0x[bb];
						fSecondX += iMargins;
					}

					// After clamping, a band that lay wholly beyond one limit collapses to equal
					// edges and the check below drops it.
					ClampToClipLimits(ref fFirstX, ref fSecondX);

					if (fSecondX > fFirstX)
					{
						// First triangle: top-left, top-right, bottom-right.
						areaPnts[iAreaPointIndex].X = fFirstX;
						areaPnts[iAreaPointIndex++].Y = fGraphTop;

						areaPnts[iAreaPointIndex].X = fSecondX;
						areaPnts[iAreaPointIndex++].Y = fGraphTop;

						areaPnts[iAreaPointIndex].X = fSecondX;
						areaPnts[iAreaPointIndex++].Y = fGraphBottom;

						// Second triangle: top-left, bottom-right, bottom-left, completing the
						// rectangle.
						areaPnts[iAreaPointIndex].X = fFirstX;
						areaPnts[iAreaPointIndex++].Y = fGraphTop;

						areaPnts[iAreaPointIndex].X = fSecondX;
						areaPnts[iAreaPointIndex++].Y = fGraphBottom;

						areaPnts[iAreaPointIndex].X = fFirstX;
						areaPnts[iAreaPointIndex++].Y = fGraphBottom;
					}
				}
			} // if( iNumCritsX > 0 )

			if (iNumCritsY > 0)
			{
				if (iNumCritsY != iNumClipAreas * 2)
				{
					Array.Resize(ref adCritsY, iNumCritsY);
					Array.Resize(ref aiMarginsY, iNumCritsY);
				}

				// Y values are mapped onto the pixel span fYStart..fYEnd.
				afM0y = series.m_axisY.ValuesToCoords(adCritsY, fYStart, fYEnd, false);

				for (int bb = 0; bb < iNumCritsY; bb += 2)
				{
					int iMargins = aiMarginsY[bb];
					float fFirstY, fSecondY;
					// As for X, the smaller pixel becomes the first edge so the margin is
					// subtracted from one side and added to the other.
					if (afM0y[bb] < afM0y[bb + 1])
					{
						fFirstY = afM0y[bb] - iMargins;
						fSecondY = afM0y[bb + 1] + iMargins;
					}
					else
					{
						fFirstY = afM0y[bb + 1] - iMargins;
						fSecondY = afM0y[bb] + iMargins;
					}

					ClampToClipLimits(ref fFirstY, ref fSecondY);

					if (fSecondY > fFirstY)
					{
						// The horizontal band uses the same two-triangle split:
						// (left,first),(right,first),(right,second) and
						// (left,first),(right,second),(left,second).
						areaPnts[iAreaPointIndex].X = fGraphLeft;
						areaPnts[iAreaPointIndex++].Y = fFirstY;
						areaPnts[iAreaPointIndex].X = fGraphRight;
						areaPnts[iAreaPointIndex++].Y = fFirstY;
						areaPnts[iAreaPointIndex].X = fGraphRight;
						areaPnts[iAreaPointIndex++].Y = fSecondY;

						areaPnts[iAreaPointIndex].X = fGraphLeft;
						areaPnts[iAreaPointIndex++].Y = fFirstY;
						areaPnts[iAreaPointIndex].X = fGraphRight;
						areaPnts[iAreaPointIndex++].Y = fSecondY;
						areaPnts[iAreaPointIndex].X = fGraphLeft;
						areaPnts[iAreaPointIndex++].Y = fSecondY;
					}
				}
			} // if( iNumCritsY > 0 )

			if (areaPnts.Length > 0)
			{
				global::ElvaRo.RenderingEngine.DrawData tempRDAreaUnclipped = null;
				// The collected points are handed to the rendering engine as a single triangle
				// list.
				m_rd.MakeTriangleDrawData(ref tempRDAreaUnclipped, areaPnts.ToRenderingType(), -1,
				  true);
				return tempRDAreaUnclipped;
			}
			return null;
		}

		/// <summary>
		/// Clamps each of the two coordinates on its own into
		/// MIN_COORDINATE_ON_CLIP..MAX_COORDINATE_ON_CLIP; their order is not changed here.
		/// </summary>
		private void ClampToClipLimits(ref float fFirst, ref float fSecond)
		{
			if (fFirst < MIN_COORDINATE_ON_CLIP)
				fFirst = MIN_COORDINATE_ON_CLIP;
			if (fFirst > MAX_COORDINATE_ON_CLIP)
				fFirst = MAX_COORDINATE_ON_CLIP;
			if (fSecond < MIN_COORDINATE_ON_CLIP)
				fSecond = MIN_COORDINATE_ON_CLIP;
			if (fSecond > MAX_COORDINATE_ON_CLIP)
				fSecond = MAX_COORDINATE_ON_CLIP;
		}

		/// <summary>
		/// Puts an axis below the graph: labels and both tick styles go to Far and the axis to
		/// Bottom. When title auto-placement is on, title and units are aligned Top, toward the
		/// graph.
		/// </summary>
		private void PlaceXAxisAtBottom(ElvaRo.WPF.Charting.Axes.AxisX axis, bool bAutoTitleToggles)
		{
			if (bAutoTitleToggles)
			{
				if (axis.m_title != null)
					axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
				if (axis.m_units != null)
					axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
			}

			axis.m_enumLabelsPos = Alignment.Far;
			axis.m_enumAlignment = AlignmentVertical.Bottom;
			if (axis.m_majorTickStyle != null)
				axis.m_majorTickStyle.m_enumAlignment = Alignment.Far;
			if (axis.m_minorTickStyle != null)
				axis.m_minorTickStyle.m_enumAlignment = Alignment.Far;
		}

		/// <summary>
		/// Mirror of PlaceXAxisAtBottom: labels and ticks go to Near and the axis to Top, with
		/// title and units aligned Bottom when title auto-placement is on.
		/// </summary>
		private void PlaceXAxisAtTop(ElvaRo.WPF.Charting.Axes.AxisX axis, bool bAutoTitleToggles)
		{
			if (bAutoTitleToggles)
			{
				if (axis.m_title != null)
					axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
				if (axis.m_units != null)
					axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
			}

			axis.m_enumLabelsPos = Alignment.Near;
			axis.m_enumAlignment = AlignmentVertical.Top;
			if (axis.m_majorTickStyle != null)
				axis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
			if (axis.m_minorTickStyle != null)
				axis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
		}

		/// <summary>
		/// Collects the visible X axes into rbjfb, applies the layout's placement mode to them and
		/// returns how many there are; LayoutXAxes stores that count in rbjfj. With no axis layout
		/// the mode stays Off and title toggling stays off.
		/// </summary>
		private int ApplyXAxisAutoPlacement()
		{
			bool bAutoTitleToggles = false;
			XAxisAutoPlacement enumAutoPlacement = XAxisAutoPlacement.Off;
			if (m_viewXY.m_axisLayout != null)
			{
				rbjfl = true;
				enumAutoPlacement = m_viewXY.m_axisLayout.m_XAxisAutoPlacement;
				bAutoTitleToggles = m_viewXY.m_axisLayout.m_bXAxisTitleAutoplacement;
			}

			// All snapshot lists are cleared first so entries from an earlier call do not remain.
			rbjfb.Clear();
			rbjfd.Clear();
			rbjfe.Clear();
			rbjff.Clear();
			rbjfg.Clear();
			rbjfh.Clear();
			rbjfi.Clear();

			int iNumXAxes = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;

			{
				for (int i = 0; i < iNumXAxes; i++)
				{
					var xAxis = m_viewXY.m_listXAxes[i];
					// Only visible axes are collected. Title, units and tick entries are added
					// only when those parts are non-null, so rbjfe, rbjff, rbjfh and rbjfi can be
					// shorter than rbjfb and need not share its indices.
					if (xAxis.m_bVisible)
					{
						rbjfb.Add(xAxis);
						rbjfd.Add(xAxis.m_enumLabelsPos);
						if (xAxis.m_title != null)
							rbjfe.Add(xAxis.m_title.m_enumVertAlign);
						if (xAxis.m_units != null)
							rbjff.Add(xAxis.m_units.m_enumVertAlign);
						rbjfg.Add(xAxis.m_enumAlignment);
						if (xAxis.m_majorTickStyle != null)
							rbjfh.Add(xAxis.m_majorTickStyle.m_enumAlignment);
						if (xAxis.m_minorTickStyle != null)
							rbjfi.Add(xAxis.m_minorTickStyle.m_enumAlignment);
					}
				}
			}

			int iNumRelevantAxes = rbjfb.Count;

			switch (enumAutoPlacement)
			{
				case XAxisAutoPlacement.Off:
					// In Off mode rbjfl follows the title-toggle setting, replacing the true value
					// set above.
					rbjfl = bAutoTitleToggles;

					for (int i = 0; i < iNumRelevantAxes; i++)
					{
						var axis = rbjfb[i];
						if (bAutoTitleToggles)
						{
							// Center is only a starting value; each axis ends with its title on
							// the side opposite its own alignment: Top for an axis not at the top,
							// Bottom for an axis at the top.
							XAxisTitleAlignmentVertical enumTitleAlignment = XAxisTitleAlignmentVertical.Center;
							// "Toggle" non-center titles.
							if (axis.m_enumAlignment == AlignmentVertical.Top)
								enumTitleAlignment = XAxisTitleAlignmentVertical.Bottom;
							else
								enumTitleAlignment = XAxisTitleAlignmentVertical.Top;

							if (axis.m_title != null)
								axis.m_title.m_enumVertAlign = enumTitleAlignment;
							if (axis.m_units != null)
								axis.m_units.m_enumVertAlign = enumTitleAlignment;
						}
					}

					break;
				case XAxisAutoPlacement.AllBottom:
					for (int i = 0; i < iNumRelevantAxes; i++)
						PlaceXAxisAtBottom(rbjfb[i], bAutoTitleToggles);
					break;
				case XAxisAutoPlacement.AllTop:
					for (int i = 0; i < iNumRelevantAxes; i++)
						PlaceXAxisAtTop(rbjfb[i], bAutoTitleToggles);
					break;
				// Axes alternate by their index in rbjfb: with three visible axes, indexes 0 and 2
				// go to the bottom and 1 to the top. TopThenBottom is the same with the starting
				// side swapped.
				case XAxisAutoPlacement.BottomThenTop:
					{
						bool bBottom = true;

						for (int i = 0; i < iNumRelevantAxes; i++)
						{
							if (bBottom)
								PlaceXAxisAtBottom(rbjfb[i], bAutoTitleToggles);
							else
								PlaceXAxisAtTop(rbjfb[i], bAutoTitleToggles);
							bBottom = !bBottom;
						}
						break;
					}
				case XAxisAutoPlacement.TopThenBottom:
					{
						bool bBottom = false;

						for (int i = 0; i < iNumRelevantAxes; i++)
						{
							if (bBottom)
								PlaceXAxisAtBottom(rbjfb[i], bAutoTitleToggles);
							else
								PlaceXAxisAtTop(rbjfb[i], bAutoTitleToggles);
							bBottom = !bBottom;
						}
						break;
					}
				// In Explicit mode any side other than Bottom places the axis at the top.
				case XAxisAutoPlacement.Explicit:
					for (int i = 0; i < iNumRelevantAxes; i++)
					{
						if (rbjfb[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
							PlaceXAxisAtBottom(rbjfb[i], bAutoTitleToggles);
						else
							PlaceXAxisAtTop(rbjfb[i], bAutoTitleToggles);
					}
					break;
			}

			return iNumRelevantAxes;
		}

		/// <summary>
		/// Recomputes the four plot margins and returns true when the layout or any margin changed,
		/// in which case the series draw data has been freed. Returns false at once when there is
		/// no view or it lacks an X or a Y axis.
		/// </summary>
		private bool UpdateXYMargins(bool bRelayout)
		{
			if (m_viewXY == null)
				return false;

			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listYAxes == null ||
			  m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes.Count < 1)
				return false;

			// Establish layout options also.

			ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout axisLayout =
			  m_viewXY.m_axisLayout;

			bool bAutoAdjustMargins = false;
			float fAutoAdjustAxisGap = 5;
			if (axisLayout != null)
			{
				// The layout is attached to the view before its settings are read.
				axisLayout.SetNewParent(m_viewXY);

				fAutoAdjustAxisGap = (float)axisLayout.m_dAutoAdjustAxisGap;
				bAutoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
				_ = axisLayout.m_YAxesLayout;
			} // if( axisLayout != null )

			// (Changes are checked at the end.)
			var iMarginLeftOriginal = rbjex;
			var iMarginRightOriginal = rbjez;
			int iMarginTopOriginal = rbjey;
			int iMarginBottomOriginal = rbjfa;

			// Start by doing it with the defaults margins.

			int iMarginLeftInt = rbjex;
			int iMarginTopInt = rbjey;
			int iMarginRightInt = rbjez;
			int iMarginBottomInt = rbjfa;

			// Should automatization be disabled due to the presence of a data cursor?
			bool bAutoAdjustMarginsNow = bAutoAdjustMargins;
			// When a data cursor exists but is hidden or shows no labels while auto-adjust is
			// requested, the top and bottom start from zero and auto-adjust is turned off for this
			// pass; bAutoAdjustMargins itself stays set and is still passed on.
			if (m_viewXY.m_dataCursor != null && 
				(!m_viewXY.m_dataCursor.m_bVisible || !m_viewXY.m_dataCursor.m_bShowLabels) && 
				bAutoAdjustMargins)
			{
				iMarginTopInt = iMarginBottomInt = 0;
				bAutoAdjustMarginsNow = false;
			}

			// The view's working margins restart from its configured m_margins before the layout
			// steps change them.
			m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
			m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
			m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
			m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

			// X axes are laid out first and the resulting top and bottom margins are stored before
			// SetAllMajorTickOffsets runs, since that step reads them.
			LayoutXAxes(axisLayout, bAutoAdjustMargins, fAutoAdjustAxisGap,
			  ref iMarginLeftInt, ref iMarginRightInt, ref iMarginTopInt, ref iMarginBottomInt, bAutoAdjustMarginsNow);
			rbjey = iMarginTopInt;
			rbjfa = iMarginBottomInt;
			m_viewXY.m_iMarginTop = iMarginTopInt;
			m_viewXY.m_iMarginBottom = iMarginBottomInt;
			// The result of the Y-axis repositioning counts as a layout change for the return
			// value.
			bool bLayoutChanged = m_viewXY.UpdateYAxesPositions();
			SetAllMajorTickOffsets(bRelayout);

			// Left and right margins are finalized here, after the X axes have set the top and
			// bottom.
			ArrangeAxesToTheirPlaces(axisLayout, bAutoAdjustMargins,
			  ref iMarginLeftInt, ref iMarginRightInt, bAutoAdjustMarginsNow, false);

			// Make sure there's some change in the IN directions, in which case
			// relayout.
			// If there's not much change in the OUT directions it's not significant enough
			// to bother with.

			int iDeltaMarginLeft = System.Math.Abs(iMarginLeftInt - iMarginLeftOriginal) +
			  System.Math.Abs(iMarginRightInt - iMarginRightOriginal);
			// A combined left and right change of one or two pixels is undone to avoid jitter.
			// Left 40 to 41 plus right 50 to 51 gives 2 and is reverted; a change of 3 is kept.
			if (0 < iDeltaMarginLeft && iDeltaMarginLeft <= 2)
			{
				iMarginLeftInt = iMarginLeftOriginal;
				iMarginRightInt= iMarginRightOriginal;
			}

			int iDeltaMarginTop = System.Math.Abs(iMarginTopInt - iMarginTopOriginal) +
			  System.Math.Abs(iMarginBottomInt - iMarginBottomOriginal);
			// The same rule applies to top and bottom, and a reverted small change also clears the
			// Y-axis layout flag.
			if (0 < iDeltaMarginTop && iDeltaMarginTop <= 2)
			{
				iMarginTopInt = iMarginTopOriginal;
				iMarginBottomInt = iMarginBottomOriginal;
				bLayoutChanged = false;
			}


			// The final margins are written both to the chart's fields and to the view, so both
			// hold the same values for the next pass.
			rbjex = iMarginLeftInt;
			rbjey = iMarginTopInt;
			rbjez = iMarginRightInt;
			rbjfa = iMarginBottomInt;
			m_viewXY.m_iMarginLeft = iMarginLeftInt;
			m_viewXY.m_iMarginTop = iMarginTopInt;
			m_viewXY.m_iMarginBottom = iMarginBottomInt;
			m_viewXY.m_iMarginRight = iMarginRightInt;

			// Any change invalidates cached series geometry, since it was built for the old plot
			// area.
			if (bLayoutChanged || 
				iMarginLeftInt != iMarginLeftOriginal || iMarginRightInt != iMarginRightOriginal ||
				iMarginTopInt != iMarginTopOriginal || iMarginBottomInt != iMarginBottomOriginal)
			{
				m_viewXY.FreeAllSeriesDrawData(false);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Assigns sides to the visible X axes, measures them, derives the top and bottom margins
		/// (also from the chart title, Y-axis end labels and horizontal scrollbars when auto-adjust
		/// is on) and finally positions the axes. Left and right margins are only replaced when
		/// auto-adjust is on.
		/// </summary>
		private void LayoutXAxes(ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout
		  axisLayout, bool bAutoAdjustMargins, float fAutoAdjustAxisGap, ref int iMarginLeft, ref int iMarginRight, ref int iMarginTop, ref int iMarginBottom, bool bAutoAdjustMarginsNow)
		{
			XAxisAutoPlacement enumAutoPlacement = XAxisAutoPlacement.Off;
			if (axisLayout != null)
			{
				rbjfl = true;
				enumAutoPlacement = axisLayout.m_XAxisAutoPlacement;
				bool bAutoTitleToggles = axisLayout.m_bXAxisTitleAutoplacement;
			}

			// ApplyXAxisAutoPlacement must run before measuring, as it rebuilds rbjfb and its
			// return value bounds every loop below.
			rbjfj = ApplyXAxisAutoPlacement();

			rbjfc.Clear();

			// Update what axis label tick sizes can be up to, horizontally.

			if (bAutoAdjustMargins)
			{
				// This overwrites the left and right margins with estimates from the X-axis
				// labels.
				EstimateXAxisSideMargins(rbjfj, ref iMarginLeft, ref iMarginRight);
			} // if( bAutoAdjustMargins )


			for (int i = 0; i < rbjfj; i++)
			{
				var xAxis = rbjfb[i];

				// rbjfb holds only axes found visible during collection, so rbjfc receives one
				// size per entry and shares rbjfb's indices, as PositionXAxes expects.
				if (xAxis.m_bVisible)
				{
					// Sizes are measured again when m_bRenderingViaDC (export) is set or nothing is cached yet (≤0);
					// otherwise the cached rbqjc is reused.
					if (m_bRenderingViaDC || xAxis.m_fCachedAxisSize <= 0)
					{
						// (Make sure axis height is estimated at high precision.)
						xAxis.m_fCachedAxisSize = -1;
						xAxis.m_fValueLabelMaxSize = -1;

						rbjfc.Add(xAxis.MeasureAxisSize(axisLayout, i, xAxis.m_dMinimum, xAxis.m_dMaximum, rbjbe, GetGraphWidth()));
					}
					else
					{
						// Optimization.
						rbjfc.Add(xAxis.m_fCachedAxisSize);
					}
				}
			} // for( all XAxes )

			// The position array is reallocated only when the axis count changes; otherwise the
			// previous array is overwritten.
			if (rbjfk == null || rbjfk.Length != rbjfj)
				rbjfk = new float[rbjfj];

			float fMarginTop = m_viewXY.m_iMarginTop;
			// The bottom limit is counted from rbixc, minus the bottom margin and one more pixel.
			float fMarginBottom = rbixc - iMarginBottom - 1;

			if (axisLayout != null && bAutoAdjustMargins && m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser)
			{
				// A negative height means the title's size has not been measured yet, so it is
				// measured once here.
				if (m_title.rbnbf.Height < 0)
				{
					m_title.rbnbf =
					ElvaRo.WPF.Charting.Axes.AxisBase.CalculateSizeOfString(m_title.m_strTitleText,
					  m_title.m_font, m_title.m_dAngle,
					  rbjbe).ToRenderingType();
				}

				// These range tests rely on the top-aligned and bottom-aligned title values each
				// forming a contiguous run in ChartTitleAlignment.
				if ((int)ChartTitleAlignment.TopLeft <= (int)m_title.m_enumAlign &&
				  (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight)
				{
					// A top title pushes the top limit down by its height plus 4 pixels; a bottom
					// title pulls the bottom limit up likewise.
					fMarginTop = m_title.rbnbf.Height + 4;
				} // if( Top )
				else if ((int)ChartTitleAlignment.BottomLeft <= (int)m_title.m_enumAlign &&
				  (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
				{
					fMarginBottom = rbixc - m_title.rbnbf.Height - 4;
				} // else if( Bottom )
			} // if( title )

			float fCurrMarginTop = fMarginTop;
			float fCurrMarginBottom = fMarginBottom;

			// rbjfm is reset each pass and grows only for axes placed on the top side.
			rbjfm = 0;
			float fExtraMarginBottom = 0;

			switch (enumAutoPlacement)
			{
				default:
					break;
				case XAxisAutoPlacement.Off:
					for (int i = 0; i < rbjfj; i++)
					{
						ElvaRo.WPF.Charting.Axes.AxisX axisTmp = rbjfb[i];
						// In Off mode an axis keeps its own Position (percent of graph height),
						// and only the part of its size that does not fit between that position
						// and the graph bottom adds margin. Height 400, Position 100 and size 30
						// give distance 0 and extra 30; Position 50 gives 30 - 200, which Max
						// discards.
						float iExtraMarginBottom = m_viewXY.graphArea.Height - (float)axisTmp.Position / 100 * m_viewXY.graphArea.Height != 0 ?
						  m_viewXY.graphArea.Height - (float)axisTmp.Position / 100 * m_viewXY.graphArea.Height : 0;
						float thisExtraSize = rbjfc[i] - iExtraMarginBottom;
						fExtraMarginBottom = System.Math.Max(fExtraMarginBottom, thisExtraSize);

						// When auto-adjust applies and the measured size is below the axis's rbqjf
						// value, rbqjf is used instead.
						if (bAutoAdjustMarginsNow && rbjfc[i] < axisTmp.rbqjf)
							fExtraMarginBottom = System.Math.Max(fExtraMarginBottom, axisTmp.rbqjf - iExtraMarginBottom);
					}
					break;
				case XAxisAutoPlacement.AllBottom:
				case XAxisAutoPlacement.AllTop:
				case XAxisAutoPlacement.BottomThenTop:
				case XAxisAutoPlacement.TopThenBottom:
				case XAxisAutoPlacement.Explicit:
					{
						bool bBottom = true;
						// bBottom changes only for the alternating modes; AllBottom and AllTop
						// keep their starting side for every axis.
						if (enumAutoPlacement == XAxisAutoPlacement.BottomThenTop ||
						  enumAutoPlacement == XAxisAutoPlacement.AllBottom)
							bBottom = true;
						else if (enumAutoPlacement == XAxisAutoPlacement.TopThenBottom ||
						  enumAutoPlacement == XAxisAutoPlacement.AllTop)
							bBottom = false;

						// Counters start at -1 so the gap is added only from the second axis on
						// each side.
						int iNumBottomAxes = -1;
						int iNumTopAxes = -1;
						for (int i = 0; i < rbjfj; i++)
						{
							ElvaRo.WPF.Charting.Axes.AxisX axisTmp = rbjfb[i];

							if (enumAutoPlacement == XAxisAutoPlacement.Explicit)
							{
								if (axisTmp.m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
									bBottom = true;
								else
									bBottom = false;
							}

							// Bottom axes stack into fCurrMarginTop and their total extent becomes
							// fExtraMarginBottom. Sizes 30 and 25 with a gap of 5 give 30, then 30
							// + 5 + 25 = 60.
							if (bBottom)
							{
								iNumBottomAxes++;

								if (iNumBottomAxes > 0)
									fCurrMarginTop += fAutoAdjustAxisGap;

								fCurrMarginTop += rbjfc[i];
								if (fExtraMarginBottom < fCurrMarginTop - fMarginTop)
									fExtraMarginBottom = fCurrMarginTop - fMarginTop;

								// A shortfall against rbqjf is added on top of the stacked extent
								// rather than replacing it.
								if (bAutoAdjustMarginsNow &&
								  rbjfc[i] < axisTmp.rbqjf)
									fExtraMarginBottom += axisTmp.rbqjf - rbjfc[i];
							} // if( bBottom )
							else // top
							{
								// Top axes stack downward from fMarginBottom, and their total
								// extent, plus any rbqjf shortfall, becomes rbjfm.
								iNumTopAxes++;

								if (iNumTopAxes > 0)
									fCurrMarginBottom -= fAutoAdjustAxisGap;

								fCurrMarginBottom -= rbjfc[i];

								if (rbjfm < fMarginBottom - fCurrMarginBottom)
									rbjfm = fMarginBottom - fCurrMarginBottom;

								if (bAutoAdjustMarginsNow && rbjfc[i] < axisTmp.rbqjf)
									rbjfm += axisTmp.rbqjf - rbjfc[i];
							} // else // !bBottom

							if (enumAutoPlacement == XAxisAutoPlacement.BottomThenTop ||
							  enumAutoPlacement == XAxisAutoPlacement.TopThenBottom)
								bBottom = !bBottom;
						} // for( all XAxes )

						break;
					}
			} // switch( m_enumAutoPlacement )

			if (bAutoAdjustMargins)
			{
				// Despite its name, fOldMarginLeft accumulates the top margin: title height, then
				// the top-axis extent rbjfm.
				float fOldMarginLeft = 0;
				float fHeightTitle = 0;
				float fThisExtraMarginBottom = 0;

				// How much geometry have we (already) occupied for the title, above...
				if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser)
				{
					if (m_title.rbnbf.Width <= 0)
					{
						m_title.rbnbf =
						ElvaRo.WPF.Charting.Axes.AxisBase.CalculateSizeOfString(m_title.m_strTitleText,
						  m_title.m_font, m_title.m_dAngle,
						  rbjbe).ToRenderingType();
					}

					fHeightTitle = m_title.rbnbf.Height;

					// A title adds its height plus 4 pixels only when its text is not empty.
					if (((int)ChartTitleAlignment.TopLeft <= (int)m_title.m_enumAlign &&
					  (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight) && m_title.m_strTitleText.Length > 0)
					{
						fOldMarginLeft = fHeightTitle + 4;
					} // if( Top )
					if (((int)ChartTitleAlignment.BottomLeft <= (int)m_title.m_enumAlign &&
					  (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight) && m_title.m_strTitleText.Length > 0)
					{
						fThisExtraMarginBottom = fHeightTitle + 4;
					} // if( Bottom )
				} // if( title )

				fOldMarginLeft += rbjfm;
				// With m_bAutoSpaceLegendBoxes set, the top margin is raised to at least
				// rbjct.rbllh plus rbjfm, plus the title height when the title is at the top.
				if ((int)ChartTitleAlignment.TopLeft <= (int)m_title.m_enumAlign &&
				  (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight)
				{
					if (m_viewXY.m_bAutoSpaceLegendBoxes && rbjct != null &&
					  fOldMarginLeft < rbjct.rbllh + rbjfm + fHeightTitle)
						fOldMarginLeft = rbjct.rbllh + rbjfm + fHeightTitle;
				}
				else
				{
					if (m_viewXY.m_bAutoSpaceLegendBoxes && rbjct != null &&
					  fOldMarginLeft < rbjct.rbllh + rbjfm)
						fOldMarginLeft = rbjct.rbllh + rbjfm;
				}

				// The top margin is never less than the extent of the top-side axes.
				if (fOldMarginLeft < rbjfm)
					fOldMarginLeft = rbjfm;

				// And return it (as an out value).
				iMarginTop = (int)fOldMarginLeft;

				// The bottom margin is built the same way from the bottom-side axis extent, any
				// bottom title, and rbjct.rbllj.
				fThisExtraMarginBottom += fExtraMarginBottom;
				if ((int)ChartTitleAlignment.BottomLeft <= (int)m_title.m_enumAlign &&
				  (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
				{
					if (m_viewXY.m_bAutoSpaceLegendBoxes && rbjct != null &&
					  fThisExtraMarginBottom < rbjct.rbllj + fExtraMarginBottom + fHeightTitle)
						fThisExtraMarginBottom = rbjct.rbllj + fExtraMarginBottom + fHeightTitle;
				}
				else
				{
					if (m_viewXY.m_bAutoSpaceLegendBoxes && rbjct != null &&
					  fThisExtraMarginBottom < rbjct.rbllj + fExtraMarginBottom)
						fThisExtraMarginBottom = rbjct.rbllj + fExtraMarginBottom;
				}

				// And return it (as an out value).
				iMarginBottom = (int)fThisExtraMarginBottom;

				// Also expand margins to make room for Y-axes "extremals," as needed.
				float fExtraMarginTop = 0;
				// fExtraMarginBottom is reused from here on for the Y-axis label heights; its axis
				// extent has already been added to the bottom margin.
				fExtraMarginBottom = 0;

				int iNumYAxes = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
				for (int i = 0; i < iNumYAxes; i++)
				{
					ElvaRo.WPF.Charting.Axes.AxisY yAxis = m_viewXY.m_listYAxes[i];
					if (yAxis.m_bVisible)
					{
						// With automatic formatting the time format follows the visible range, so
						// the end labels are formatted as they would be drawn.
						string strLabelRangeTest =
						  yAxis.m_bAutoFormatLabels ? ElvaRo.WPF.Charting.Axes.AxisBase.GetTimeFormatByVisibleRange(yAxis.m_dMaximum - yAxis.m_dMinimum) :
							yAxis.m_strLabelsTimeFormat;
						string strYLabelMax, strYLabelMin;

						bool bDummy;
						strYLabelMax = yAxis.FormatAxisValue(yAxis.m_dMaximum,
						  strLabelRangeTest,
						  yAxis.m_strLabelsNumberFormat, out bDummy);
						strYLabelMin = yAxis.FormatAxisValue(yAxis.m_dMinimum,
						  strLabelRangeTest,
						  yAxis.m_strLabelsNumberFormat, out bDummy);

						// Candidate box heights...
						global::ElvaRo.RenderingDefinitions.SharedFont xAppearance = yAxis.m_labelsFont;

						float fTestBoxHeight1, fTestBoxHeight2;

						// On a reversed Y axis the minimum label sits at the top, so the two
						// strings swap before measuring.
						if (yAxis.m_bReversed)
						{
							fTestBoxHeight1 = ElvaRo.WPF.Charting.Axes.AxisBase.CalculateSizeOfString(strYLabelMin,
							  xAppearance, yAxis.m_dLabelsAngle,
							  rbjbe).Height;
							fTestBoxHeight2 = ElvaRo.WPF.Charting.Axes.AxisBase.CalculateSizeOfString(strYLabelMax,
							  xAppearance, yAxis.m_dLabelsAngle,
							  rbjbe).Height;
						}
						else
						{
							fTestBoxHeight1 = ElvaRo.WPF.Charting.Axes.AxisBase.CalculateSizeOfString(strYLabelMax,
							  xAppearance, yAxis.m_dLabelsAngle,
							  rbjbe).Height;
							fTestBoxHeight2 = ElvaRo.WPF.Charting.Axes.AxisBase.CalculateSizeOfString(strYLabelMin,
							  xAppearance, yAxis.m_dLabelsAngle,
							  rbjbe).Height;
						}

						fExtraMarginTop = System.Math.Max(fExtraMarginTop, fTestBoxHeight1);
						fExtraMarginBottom = System.Math.Max(fExtraMarginBottom, fTestBoxHeight2);
					} // if( yAxis.m_bVisible != false )
				} // for( i = all YAxes )

				// Only half of the tallest end label is reserved on each side; a label 14 pixels
				// high requires at least 7.
				iMarginTop = System.Math.Max(iMarginTop, (int)(fExtraMarginTop / 2));
				iMarginBottom = System.Math.Max(iMarginBottom, (int)(fExtraMarginBottom / 2));

				// Make room for the horizontal scrollbars (if text alignment did not make enough room already).
				if (m_listHorizontalScrollBars != null)
				{
					foreach (var scrollbar in m_listHorizontalScrollBars)
					{
						if (scrollbar.m_alignment == HorizontalScrollBarAlignment.BelowGraph)
						{
							// A scrollbar below the graph needs its Y offset plus its height and
							// both border widths. Above the graph the offset is negated: offset
							// -10, height 16 and border 1 give 10 + 16 + 2 = 28.
							var newMargin = (int)(scrollbar.m_offset.Y + scrollbar.m_size.Height + scrollbar.m_border.m_dWidth * 2);
							if (iMarginBottom < newMargin)
								iMarginBottom = newMargin;
						}
						else if (scrollbar.m_alignment == HorizontalScrollBarAlignment.AboveGraph)
						{
							var newMargin = (int)(-scrollbar.m_offset.Y + scrollbar.m_size.Height + scrollbar.m_border.m_dWidth * 2);
							if (iMarginTop < newMargin)
								iMarginTop = newMargin;
						}
					}
				}

				// Now use (possibly) new margin values (again).
				fCurrMarginTop = fOldMarginLeft = Math.Max(fOldMarginLeft, iMarginTop);
			}
			else
			{
				// Without auto-adjust the view's current margins are used, raised only to the
				// rbjct values when m_bAutoSpaceLegendBoxes is set.
				iMarginTop = m_viewXY.m_iMarginTop;
				iMarginBottom = m_viewXY.m_iMarginBottom;

				// Also expand margins to make room for the saved and anchored legend boxes too!
				if (m_viewXY.m_bAutoSpaceLegendBoxes && rbjct != null)
				{
					if (iMarginTop < rbjct.rbllh)
						iMarginTop = (int)rbjct.rbllh;
					if (iMarginBottom < rbjct.rbllj)
						iMarginBottom = (int)rbjct.rbllj;
				}
				fCurrMarginTop = iMarginTop;
			} // else // !bAutoAdjustMargins

			// Update with what we've got, both from title(s) and axis labels!
			fCurrMarginBottom = rbixc - iMarginBottom;

			// Do the actual layout (that uses margin values)!
			PositionXAxes(fAutoAdjustAxisGap, enumAutoPlacement, fCurrMarginTop, fCurrMarginBottom);
		}

		/// <summary>
		/// Replaces the left and right margins with half of the widest label expected at each end
		/// of any X axis, plus one pixel. A minimum label 40 pixels wide gives 21; a reversed axis
		/// swaps the ends.
		/// </summary>
		private void EstimateXAxisSideMargins(int iNumAxes, ref int iMarginLeft, ref int iMarginRight)
		{
			// Adjust margins automatically, according to axis labels; again,
			// quite though for the X axis, and without touching the chosen alignment...
			int iTestHeightLeft = 0;
			int iTestHeightRight = 0;
			for (int i = 0; i < iNumAxes; i++)
			{
				var xAxis = rbjfb[i];
				// The value from m_listLabelWidths applies even to axes not visible, and sets a
				// floor for both sides.
				int iTestWidthCriticalCurAxes = (int)MathRoutines.rblfm(xAxis.m_listLabelWidths);

				if (xAxis.m_bVisible)
				{
					(int iTestWidthLabelMin, _) = xAxis.MeasureMaxWidthLabelSizeInPixel(xAxis.m_dMinimum);
					(int iTestWidthLabelMax, _) = xAxis.MeasureMaxWidthLabelSizeInPixel(xAxis.m_dMaximum);
					if (xAxis.m_bReversed)
					{
						iTestHeightLeft = System.Math.Max(iTestHeightLeft, iTestWidthLabelMax / 2 + 1);
						iTestHeightRight = System.Math.Max(iTestHeightRight, iTestWidthLabelMin / 2 + 1);
					}
					else
					{
						iTestHeightLeft = System.Math.Max(iTestHeightLeft, iTestWidthLabelMin / 2 + 1);
						iTestHeightRight = System.Math.Max(iTestHeightRight, iTestWidthLabelMax / 2 + 1);
					}
				} // if( xAxis.m_bVisible,  )

				iTestHeightLeft = System.Math.Max(iTestHeightLeft, iTestWidthCriticalCurAxes / 2 + 1);
				iTestHeightRight = System.Math.Max(iTestHeightRight, iTestWidthCriticalCurAxes / 2 + 1);
			} // for( i = all X Axes )

			iMarginLeft = iTestHeightLeft;
			iMarginRight = iTestHeightRight;
		}

		/// <summary>
		/// Writes each axis's pixel Y into rbjfk, using rbjfb and rbjfc at the same indexes.
		/// Bottom-side axes start at fBottomY and step down the screen by size plus gap; top-side
		/// axes start at fTopY and step up. An unhandled mode returns without writing, leaving
		/// rbjfk as it was.
		/// </summary>
		private void PositionXAxes(float fAxisGap, XAxisAutoPlacement enumAutoPlacement, float fTopY, float fBottomY)
		{
			switch (enumAutoPlacement)
			{
				default: return;
				case XAxisAutoPlacement.Off:
					for (int i = 0; i < rbjfj; i++)
					{
						// In Off mode every axis gets the same value, one pixel below the top
						// limit; its own Position is applied elsewhere.
						rbjfk[i] = fTopY + 1;
					}
					break;
				case XAxisAutoPlacement.AllBottom:
					{
						// With fBottomY 500, sizes 30 and 25 and a gap of 5, the axes are placed
						// at 500 and 535.
						float fTempMarginTop = fBottomY;
						for (int i = 0; i < rbjfj; i++)
						{
							rbjfk[i] = fTempMarginTop;
							fTempMarginTop += rbjfc[i] + fAxisGap;
						}
						break;
					}
				case XAxisAutoPlacement.AllTop:
					{
						float fTempMarginBottom = fTopY;
						for (int i = 0; i < rbjfj; i++)
						{
							rbjfk[i] = fTempMarginBottom;
							fTempMarginBottom -= rbjfc[i] + fAxisGap;
						}
						break;
					}
				case XAxisAutoPlacement.BottomThenTop:
					{
						// Alternation matches ApplyXAxisAutoPlacement, so each axis lands on the
						// side its alignment was set to.
						bool bBottom = true;
						float fTempMarginTop = fBottomY;
						float fTempMarginBottom = fTopY;
						for (int i = 0; i < rbjfj; i++)
						{
							if (bBottom)
							{
								rbjfk[i] = fTempMarginTop;
								fTempMarginTop += rbjfc[i] + fAxisGap;
							}
							else
							{
								rbjfk[i] = fTempMarginBottom;
								fTempMarginBottom -= rbjfc[i] + fAxisGap;
							}
							bBottom = !bBottom;
						}
						break;
					}
				case XAxisAutoPlacement.TopThenBottom:
					{
						bool bBottom = false;
						float fTempMarginTop = fBottomY;
						float fTempMarginBottom = fTopY;
						for (int i = 0; i < rbjfj; i++)
						{
							if (bBottom)
							{
								rbjfk[i] = fTempMarginTop;
								fTempMarginTop += rbjfc[i] + fAxisGap;
							}
							else
							{
								rbjfk[i] = fTempMarginBottom;
								fTempMarginBottom -= rbjfc[i] + fAxisGap;
							}
							bBottom = !bBottom;
						}
						break;
					}
				case XAxisAutoPlacement.Explicit:
					{
						// Each axis follows its own explicit side, and any side other than Bottom
						// counts as top.
						float fTempMarginTop = fBottomY;
						float fTempMarginBottom = fTopY;
						for (int i = 0; i < rbjfj; i++)
						{
							if (rbjfb[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
							{
								rbjfk[i] = fTempMarginTop;
								fTempMarginTop += rbjfc[i] + fAxisGap;
							}
							else
							{
								rbjfk[i] = fTempMarginBottom;
								fTempMarginBottom -= rbjfc[i] + fAxisGap;
							}
						}
						break;
					}
			}
		}
	} // class LightningChart
} // namespace ElvaRo.WPF.Charting
