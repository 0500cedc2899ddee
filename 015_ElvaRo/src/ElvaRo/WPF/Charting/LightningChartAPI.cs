using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;


namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// WPF version of Lightning Chart.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Methods
		#region Internal Methods

		private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem CalculateYAxisTitleRect(bool calcSizeOnly, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listXAxes, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listYAxes, bool chartOutside, AxisY yAxis, AxisYTitle yAxisTitle, float iAxisOffsetStart, float iAxisOffsetEnd, int iAxisOffsetIndex)
		{
			if (yAxis.m_enumAlignment == AlignmentHorizontal.Right)
			{
				// A right-aligned title sits one pixel further out than a left-aligned one; both
				// move five more pixels when the series title style is not Simple, but only in the
				// drawing pass, not the sizing pass.
				iAxisOffsetIndex++;

                if (!calcSizeOnly && rbjfw != null && rbjfw.m_style != SeriesTitleStyle.Simple)
				{
					iAxisOffsetIndex += 5;
				}
			}
			else if (yAxis.m_enumAlignment == AlignmentHorizontal.Left)
			{
                if (!calcSizeOnly && rbjfw != null && rbjfw.m_style != SeriesTitleStyle.Simple)
				{
					iAxisOffsetIndex += 5;
				}
			}

			int length = yAxisTitle.m_iDistanceFromAxis;
			if (chartOutside)
			{
				// calculate the actual distance from the axis
				YAxisTitleAlignmentHorizontal horizontalalign = yAxisTitle.m_enumHorizAlign;
				int tickSize = 0;
				if (yAxis.m_majorTickStyle != null)
				{
					if (yAxis.m_majorTickStyle.m_bVisible)
					{
						tickSize = yAxis.m_majorTickStyle.m_iLineLength;
					}
				}
				int prettifyOffset = 0;
				if (yAxis.m_bCustomTicksEnabled)
				{
					// With custom ticks, the prettify offset can be longer than the major tick
					// line, so the larger of the two sets the tick extent.
					prettifyOffset = yAxis.GetPrettifyOffset();
					if (tickSize < prettifyOffset)
						tickSize = prettifyOffset;
				}
				// Labels occupy the tick extent plus the tick gap, plus the preferred label width
				// when labels are visible and sized from the format. For example, a tick of 5, a
				// gap of 3 and labels of 40 move the title 48 pixels.
				int labelsSize = (int)(tickSize + yAxis.m_dLabelTickGap);
				if (yAxis.m_bLabelsVisible && yAxis.m_savedFromFormat)
				{
					labelsSize += (int) yAxis.m_nPreferredLabelSize;
				}
				// A title aligned to the right is pushed outward past the labels, and one aligned
				// to the left is pulled back by the same amount.
				if (horizontalalign == YAxisTitleAlignmentHorizontal.Right)
				{
                    iAxisOffsetIndex += labelsSize;
				}
				else if (horizontalalign == YAxisTitleAlignmentHorizontal.Left)
				{
                    iAxisOffsetIndex -= labelsSize;
				}
				// The distance is zeroed only for the GetNormalYAxisRect call, because the offset
				// index already holds the tick and label extent. It is restored right after, so
				// the stored user value is unchanged.
				yAxisTitle.m_iDistanceFromAxis = 0;
			}
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem rect = GetNormalYAxisRect(yAxis, yAxisTitle, iAxisOffsetIndex, iAxisOffsetStart, iAxisOffsetStart + iAxisOffsetEnd, ref listXAxes, ref listYAxes, calcSizeOnly);
			yAxisTitle.m_iDistanceFromAxis = length;
            // Title sizes (which are constant per title text/style configuration) are only set once for
            // performance reasons
            if (calcSizeOnly)
            {
                // In the sizing pass the text is measured only while the cached rectangle is
                // empty. The drawing pass always measures again, so a changed text or font is
                // picked up before it is drawn.
                if (yAxisTitle.m_rectTextMeasured == RectangleRD.Empty)
                {
                    yAxisTitle.m_rectTextMeasured = this.rbjbe.Invoke(yAxisTitle.m_strTitleText, yAxisTitle.m_font);
                }
            }
            else
            {
                yAxisTitle.m_rectTextMeasured = this.rbjbe.Invoke(yAxisTitle.m_strTitleText, yAxisTitle.m_font);
                rect.m_sizeRect = yAxisTitle.m_rectTextMeasured;
            }
			return rect;
		}

		/// <summary>
		/// Takes x and y values of source points and performs a round() operation using
		/// the axes. Tick start and end offsets are calculated with the prettify offset. Parameters
		/// x0 and x1 define the horizontal extent of the grid lines. Source is an array of
		/// custom tick values that specifies the locations of the grid lines. Parameter i is
		/// an index in the target; n in the source.
		/// </summary>
		/// <param name="x0"></param>
		/// <param name="x1"></param>
		/// <param name="source"></param>
		/// <param name="yAxis"></param>
		/// <param name="offsetMax"></param>
		/// <param name="offsetMin"></param>
		/// <param name="target"></param>
		/// <param name="i"></param>
		/// <param name="value"></param>
		/// <param name="n"></param>
		private static void HandleCustomTicks(int x0, int x1, double[] source, AxisY yAxis, float offsetMax, float offsetMin, PointFloat[] target, int i, double value, int n)
		{
			// verticals
			target[i].Y = MathRoutines.RoundToInt(yAxis.GetPosInPixels(value, offsetMax, offsetMin));
			if (yAxis.m_bCustomTicksEnabled)
			{
				if (yAxis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
				{
					// Near alignment anchors the custom tick length at x1 and extends it left. Far
					// alignment anchors it at x0 and extends it right. Center splits it around the
					// midpoint. For example, with x0=10, x1=110 and a length of 20, Center gives
					// the segment 50..70.
					target[i].X = x1 - (float)source[n];
					target[i + 1].X = x1;
				}
				else if (yAxis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
				{
					float overTL = (x1 + x0) / 2f;
					target[i].X = overTL - ((float)source[n] / 2f);
					target[i + 1].X = overTL + ((float)source[n] / 2f);
				}
				else
				{
					target[i].X = x0;
					target[i + 1].X = x0 + (float)source[n];
				}
			}
			else
			{
				target[i].X = x0;
				target[i + 1].X = x1;
			}
			// Each grid line fills two consecutive target slots, the start and end points, sharing
			// one Y. The caller must leave room for index i+1.
			target[i + 1].Y = target[i].Y;
		}

		/// <summary>
		/// Calculates the X axis grid lines.
		/// </summary>
		/// <param name="xAxis"></param>
		/// <param name="xAxisOffsetStart"></param>
		/// <param name="xAxisOffsetEnd"></param>
		/// <param name="axisInterval"></param>
		/// <param name="axisOffset"></param>
		/// <param name="offsetIndex"></param>
		/// <param name="clipRegion"></param>
		private void CalcAxisXGridLines(AxisX xAxis, int xAxisOffsetStart, int xAxisOffsetEnd, double axisInterval, double axisOffset,
			int offsetIndex, GridClipRegion clipRegion)
		{
			if (xAxis.m_majorGrid == null || !xAxis.m_majorGrid.m_bVisible)
			{
				return;
			}
			bool titleMuchTip = false;
			bool titleMuchbSet = true;
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> saveXGridLines = null;
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> saveYGridLines = null;
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> saveTextDrawingIdx = null;
			// The render state is set to true and then false in this order before the grid lines
			// are calculated.
			m_rd.SetRenderState(true);
			m_rd.SetRenderState(false);
			CalculateXGridLines(xAxis, xAxisOffsetStart, xAxisOffsetEnd, m_viewXY.m_iMarginTop, m_viewXY.m_graphRect.Height, 
				offsetIndex, axisInterval, axisOffset, false, false, titleMuchTip, titleMuchbSet, false, 
				ref saveYGridLines, ref saveXGridLines, ref saveTextDrawingIdx, true, clipRegion);

			// Release the print copies of the grid lines
            if (clipRegion != null && 0 <= clipRegion.m_index)
			{
				if (xAxis.listXGridLinesPrint != null)
					RenderResource.DisposeResource(ref xAxis.listXGridLinesPrint);
				if (xAxis.listXLablesPrint != null)
					RenderResource.DisposeResource(ref xAxis.listXLablesPrint);
			}
		}


		/// <summary>
		/// Draws the static lines of X axis.
		/// </summary>
		/// <param name="xAxis"></param>
		private void DrawStaticXAxisLinesInt(AxisX xAxis)
		{
			// Does someone have a static line collection?
			if (xAxis.m_triggering.m_minorLineCollection == null)
			{
				// The minor line count is the major divisions times the minor divisions, plus one
				// closing line. For example, 4 major and 5 minor gives 21 lines. With fewer than
				// two lines nothing is built or drawn.
				int divisions = (int)(xAxis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount *
					(xAxis.m_triggering.m_staticXGridMinorOptions.m_uiDivCount)) + 1;
				if (divisions < 2)
				{
					return;
				}
				int subDivides = divisions * 2;
				PointFloat[] points = new PointFloat[subDivides];
				float left = m_viewXY.m_iMarginLeft;
				float x;
				// Lines are spread evenly across the plot width between the margins. Since i steps
				// by 2, i*spacing/2 places line k at left + k*spacing.
				float spacing = ((float)(rbixd - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) / (divisions - 1);
				for (int i = 0; i < subDivides; i += 2)
				{
					x = left + i * spacing / 2f;
					points[i].X = x;
					points[i + 1].X = x;
				}
				// The collection is built once and cached on the axis. It is rebuilt only after it
				// has been cleared, so option changes need the cached collection released.
				m_rd.CreateLineCollection(LineTypeRD.Segments, ref xAxis.m_triggering.m_minorLineCollection,
					ClipStaticGridPoints(points, true, xAxis.m_triggering.m_staticXGridMinorOptions),
					true, 1.0f,
					ConversionMethodsRD.ToLinePatternRD(xAxis.m_triggering.m_staticXGridMinorOptions.m_enumPattern),
					xAxis.m_triggering.m_staticXGridMinorOptions.m_iPatternScale,
					TickDirectionRD.Middle, xAxis.m_triggering.m_staticXGridMinorOptions.m_color.ToColorRD(), 
					TriggerTypeRD.BoundsAny, true, false, true);
			}

			bool UsedF = false;
			int pushedClips = 0;
			if ((xAxis.m_clipping.m_regions != null) && (0 < (xAxis.m_clipping.m_regions.Count)))
			{
				UsedF = true;
                // A clip is pushed for every region, and each one is popped after the draw.
                foreach (GridClipRegion xAxisPowInRectListEleLev in xAxis.m_clipping.m_regions)
				{
					RenderResource timer03 = m_rd.CreateClipRegion(xAxisPowInRectListEleLev.m_rect, 0.0D, ColorRD.White);
					m_rd.PushClip( timer03);
					pushedClips++;
					RenderResource.DisposeResource(ref timer03);
				}
			}

			m_rd.DrawLineCollection(xAxis.m_triggering.m_minorLineCollection);

			if (UsedF)
			    for (int p = 0; p < pushedClips; p++)
			        m_rd.PopClip();
		}

		private void DrawStaticXAxisLinesExt(AxisX xAxis)
		{

			if (xAxis.m_triggering.m_majorLineCollection == null)
			{
				// The major lines are built once, like the minor lines, with one closing line. No
				// clip regions are applied to the major lines.
				int divisions = (int)xAxis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
				if (divisions < 2)
				{
					return;
				}
				int subDivides = divisions * 2;
				PointFloat[] points = new PointFloat[subDivides];

				float left = m_viewXY.m_iMarginLeft;
				float x;
				float gridSpacing = ((float)(rbixd - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) / (divisions - 1);
				for (int i = 0; i < subDivides; i += 2)
				{
					x = left + i * gridSpacing / 2f;
					points[i].X = x;
					points[i + 1].X = x;
				}
				m_rd.CreateLineCollection(LineTypeRD.Segments, ref xAxis.m_triggering.m_majorLineCollection,
					ClipStaticGridPoints(points, true, xAxis.m_triggering.m_staticXGridMajorOptions),
					true, 1.0f,
					ConversionMethodsRD.ToLinePatternRD(xAxis.m_triggering.m_staticXGridMajorOptions.m_enumPattern),
					xAxis.m_triggering.m_staticXGridMajorOptions.m_iPatternScale,
					TickDirectionRD.Middle, xAxis.m_triggering.m_staticXGridMajorOptions.m_color.ToColorRD(), 
					TriggerTypeRD.BoundsAny, true, false, true);
			}

			m_rd.DrawLineCollection(xAxis.m_triggering.m_majorLineCollection);
		}


		#endregion
		#endregion Methods

	}
}
