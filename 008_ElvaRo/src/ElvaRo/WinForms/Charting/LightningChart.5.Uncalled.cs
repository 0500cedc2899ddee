// Uncalled members of LightningChart.5.cs, moved here verbatim (kept out of the build): nothing in any part calls
// ChartSupport_LinesForTicksY2D, CalcBarBounds, ChartSupport_RecalcCursorValue or DescriptionAsString (and the ViewWidth/HeightDecreasedMarginsInPixels properties, m_iSize_X/m_iInset…) under any name, and each runs on
// names no part declares (YAxisRenderInfo, AxisY.m_minorTickmarks, ...).
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Printing;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.Licensing;
using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
		ElvaRo.RenderingDefinitions.PointFloat[] ChartSupport_LinesForTicksY2D(YAxisRenderInfo renderInfo,
																   Axes.AxisY axis,
																   int iGraph,
																   out float fGraphTop,
																   out float fGraphHeight,
																   out int[] testIndices)
		{
			// Graph top and height are output parameters and are set before any early work, so
			// callers always receive them, even when there are no ticks.
			axis.GetGraphSegmentTopAndHeight(out fGraphTop, out fGraphHeight);

			int idxCustomTickStyle = renderInfo.m_tickStyleCache.getMajorTickStyleIndex();
			testIndices = null;

			double[] locations = null;
			bool[] hints = null;
			double[] lineThicknesses = null;
			int[] segmentIndices = null;
			double thicknessInUnits = 0;
			if (axis.m_bCustomTicksEnabled)
			{
				locations = axis.LocationsForCustomTicksWithoutCalc(ref hints, ref lineThicknesses, ref segmentIndices, false, true, ref thicknessInUnits);
			}
			else
			{
				string low = "";
				string higher = "";
				string highest = "";
				locations = axis.LocationsForTicksWithoutCalc(fGraphHeight, ref low, ref higher, ref highest, m_formatInfo);
			}

			bool bMinorTicks = ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible)
			|| (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)) && !axis.m_bCustomTicksEnabled && axis.m_minorTickmarks != null;

			// The point array holds pairs of points, each pair one line segment: first the axis
			// line itself (top to bottom at iGraph), then one horizontal pair per major tick, then
			// the minor tick pairs. bDone records whether the axis line pair has been written yet,
			// so that it is written exactly once.
			RenderingDefinitions.PointFloat[] pts = null;
			bool bDone = false;
			int iPtIndex = 0;
			if (locations != null && locations.Length > 0)
			{

				// Size: 2 points per major tick, 2 for the axis line, plus the count of minor tick
				// points, which are already stored as pairs. For example, 5 major ticks and 8
				// minor points give 5*2 + 2 + 8 = 20 points.
				pts = new RenderingDefinitions.PointFloat[locations.Length * 2 + 2 + (axis.m_minorTickmarks != null ? axis.m_minorTickmarks.Length : 0)];

				// A tick is centred on the axis at half its line length on each side. The half
				// length is kept at 1 or more, so a zero or 1-pixel length still gives a visible
				// 2-pixel tick.
				int hLen = axis.m_majorTickStyle.m_iLineLength / 2;
				if (hLen < 1)
				{
					hLen = 1;
				}

				// With custom ticks every point has its own style index. Otherwise a single shared
				// index is returned, in a one-element array.
				if (axis.m_bCustomTicksEnabled)
				{
					testIndices = new int[pts.Length];
				}
				else
				{
					testIndices = new int[] { idxCustomTickStyle };
				}

				if (axis.m_bCustomTicksEnabled)
				{
					testIndices[iPtIndex] = idxCustomTickStyle;
				}
				pts[iPtIndex].X = iGraph;
				pts[iPtIndex++].Y = fGraphTop;
				if (axis.m_bCustomTicksEnabled)
				{
					testIndices[iPtIndex] = idxCustomTickStyle;
				}
				pts[iPtIndex].X = iGraph;
				pts[iPtIndex++].Y = fGraphTop + fGraphHeight;
				bDone = true;

				int xl1 = 0;
				int xl2 = 0;
				int yl = 0;
				for (int iTickIndex = 0; iTickIndex < locations.Length; iTickIndex++)
				{
					xl1 = iGraph - hLen;
					yl = MathRoutines.RoundToInt(axis.ValueToScreen(locations[iTickIndex], fGraphTop, fGraphHeight));


					pts[iPtIndex].X = xl1;
					pts[iPtIndex].Y = yl;
					++iPtIndex;

					xl2 = iGraph + hLen;
					pts[iPtIndex].X = xl2;
					pts[iPtIndex].Y = yl;
					++iPtIndex;
					// Per-tick segment indices are copied only when there are exactly two per
					// tick; offset 2 skips the axis line pair at the start.
					if (axis.m_bCustomTicksEnabled && segmentIndices != null && locations.Length * 2 == segmentIndices.Length)
					{
						testIndices[2 + iTickIndex * 2] = segmentIndices[iTickIndex * 2];
						testIndices[2 + iTickIndex * 2 + 1] = segmentIndices[iTickIndex * 2 + 1];
					}

				}

			}
			else
			{
				// Without major tick locations the array still reserves room for the axis line and
				// any minor ticks.
				pts = new RenderingDefinitions.PointFloat[2 + (axis.m_minorTickmarks != null ? axis.m_minorTickmarks.Length : 0)];
				if (axis.m_bCustomTicksEnabled)
				{
					testIndices = new int[pts.Length];
				}
				else
				{
					testIndices = new int[] { idxCustomTickStyle };
				}
			}

			if (bMinorTicks)
			{
				if (!bDone)
				{
					if (axis.m_bCustomTicksEnabled)
					{
						testIndices[iPtIndex] = idxCustomTickStyle;
					}
					pts[iPtIndex].X = iGraph;
					pts[iPtIndex++].Y = fGraphTop;
					if (axis.m_bCustomTicksEnabled)
					{
						testIndices[iPtIndex] = idxCustomTickStyle;
					}
					pts[iPtIndex].X = iGraph;
					pts[iPtIndex++].Y = fGraphTop + fGraphHeight;
					bDone = true;
				}
				int xl1 = 0;
				int xl2 = 0;
				// Minor ticks use their own line length. Unlike major ticks, there is no lower
				// limit of 1, so a length of 0 or 1 gives zero-width segments.
				xl1 = iGraph - axis.m_minorTickStyle.m_iLineLength / 2;
				xl2 = iGraph + axis.m_minorTickStyle.m_iLineLength / 2;

				// Minor tickmark points are stored as pairs, so each loop step takes two entries.
				// Only their Y is used; X is replaced by the minor tick extents.
				for (int i = 0; i < axis.m_minorTickmarks.Length / 2; ++i)
				{
					pts[iPtIndex].X = xl1;
					pts[iPtIndex].Y = axis.m_minorTickmarks[i * 2].Y;
					if (axis.m_bCustomTicksEnabled)
					{
						// The offset of 2 here is added to iPtIndex, which already counts the axis
						// line pair, unlike the per-major-tick writes above.
						testIndices[2 + iPtIndex] = idxCustomTickStyle;
					}
					iPtIndex++;

					pts[iPtIndex].X = xl2;
					pts[iPtIndex].Y = axis.m_minorTickmarks[i * 2 + 1].Y;
					if (axis.m_bCustomTicksEnabled)
					{
						testIndices[2 + iPtIndex] = idxCustomTickStyle;
					}
					iPtIndex++;
				}

			}

			// Makes sure the axis line is written even when there are no major or minor ticks,
			// which leaves exactly two points.
			if (!bDone)
			{
				if (axis.m_bCustomTicksEnabled)
				{
					testIndices[iPtIndex] = idxCustomTickStyle;
				}
				pts[iPtIndex].X = iGraph;
				pts[iPtIndex++].Y = fGraphTop;
				if (axis.m_bCustomTicksEnabled)
				{
					testIndices[iPtIndex] = idxCustomTickStyle;
				}

				pts[iPtIndex].X = iGraph;
				pts[iPtIndex++].Y = fGraphTop + fGraphHeight;
				bDone = true;
			}
			return pts;
		}

		/// <summary>
		/// Only the left bound comes from the axis region. The right bound keeps the incoming barX2
		/// unless it passes the region's right edge, and then it is clamped to that edge plus 0.5
		/// before truncation. logXBase1 and logXBase2 are changed only on logarithmic X axes;
		/// otherwise they keep the caller's values.
		/// </summary>
		internal static void CalcBarBounds(SeriesXY.SeriesBaseXY series, double xa, double xb, int barcx,
			ref int iImageMinX, ref float barX1, ref float barX2,
			out Axes.AxisX xaxis,
			ref double logXBase1, ref double logXBase2, out double barthick)
		{
			xaxis = series.ParentAxisX;
			if (xaxis.m_scaleType == ScaleType.Logarithmic)
			{
				logXBase1 = xaxis.LogScreenToValue(xa);
				logXBase2 = xaxis.LogScreenToValue(xb);
			}

			if (xaxis.m_region4Axis != null)
			{
				// Always full bounds, don't cross-check with TextBox positions:
				float left = xaxis.m_region4Axis.rectSeg.Left;
				float right = xaxis.m_region4Axis.rectSeg.Right;

				// Set bar bounds:
				barX1 = (int)left;
				barX2 = (int)((barX2 < right) ? barX2 : right + 0.5f);
				// iImageMinX is replaced by the bar width in whole pixels, and only when the axis
				// has a region; otherwise the caller's value stays.
				iImageMinX = (int)(barX2 - barX1);
			}
			barthick = xaxis.Parent.m_barLayout.m_dBarThickness;
		}

		void ChartSupport_RecalcCursorValue(ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, ElvaRo.RenderingDefinitions.PointFloat scrPoint, bool firstValue = false)
		{
			// The stored mouse coordinates are raised to at least their initial values before the
			// cursor checks, so this happens even for a null or hidden cursor.
			if (firstValue)
			{
				if (m_viewXY.m_dMouseCoordX < m_viewXY.m_dMouseCoordX0) m_viewXY.m_dMouseCoordX = m_viewXY.m_dMouseCoordX0;
				if (m_viewXY.m_dMouseCoordY < m_viewXY.m_dMouseCoordY0) m_viewXY.m_dMouseCoordY = m_viewXY.m_dMouseCoordY0;
			}
			if (cursor == null || !cursor.IsEnabledAndVisible())
			{
				return;
			}

			// A cursor that has not yet been attached to a chart is attached to this one before
			// its position is updated.
			if (cursor.m_Chart == null)
			{
				cursor.m_Chart = this;
			}

			// Order matters: the cursor position is updated, then the cursor values are
			// recalculated, then the display position that depends on them.
			cursor.UpdateCursorPosition(cursor.m_Chart);
			cursor.RecalcCursor(m_rd, scrPoint);
			cursor.RecalcCursorDisplayPosition(m_rd);
		}

		internal string DescriptionAsString()
		{
			// The slice text boxes are joined in a fixed order with no separator; a null slice
			// adds nothing.
			return ""
				+ (m_sliceDepth3D != null ? m_sliceDepth3D.m_textBox.m_strText.ToString() : String.Empty)
				+ (m_slicePullout != null ? m_slicePullout.m_textBox.m_strText.ToString() : String.Empty)
				+ (m_sliceRotation != null ? m_sliceRotation.m_textBox.m_strText.ToString() : String.Empty)
				+ (m_sliceTilt != null ? m_sliceTilt.m_textBox.m_strText.ToString() : String.Empty)
				+ (m_sliceStartingAngle != null ? m_sliceStartingAngle.m_textBox.m_strText.ToString() : String.Empty);
		}
    		/// <summary>
		/// Gets width of view area with decreased margins
		/// </summary>
		internal float ViewWidthDecreasedMarginsInPixels
		{
			get
			{
				// Integer pixel arithmetic; it gives a negative width when the insets are larger
				// than the control.
				return m_iSize_X - m_iInsetLeft - m_iInsetRight;
			}
		}
		/// <summary>
		/// Gets height of view area with decreased margins
		/// </summary>
		internal float ViewHeightDecreasedMarginsInPixels
		{
			get
			{
				return m_iSize_Y - m_iInsetTop - m_iInsetBottom;
			}
		}
    }
}
