/*
 * Computes screen points for horizontal Y-axis tick lines and filters point arrays to a coordinate
 * window. FillLinePoints writes one two-point segment into a shared array at a slot the caller
 * gives, so callers can lay out consecutive segment pairs. The two filter methods return a new
 * copy, in the original order, of the points whose Y or X falls in an inclusive range.
 */
using System;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Titles;
using System.Collections.Generic;

using ElvaRo.RenderingEngine;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using ElementTriggerInfo = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl,IChartNode,IChartNodeInt
	{
		/// <summary>
		/// Writes the points at iLinePointsIndex and iLinePointsIndex + 1, so arrData must have
		/// room for both; customTicks is read at iLineLengthIndex only when custom ticks are
		/// enabled.
		/// </summary>
		private static void FillLinePoints(
			int iStart, 
			int iEnd, 
			double[] customTicks, 
			AxisY yAxis, 
			float fPositionStart, 
			float fPositionEnd, 
			RenderingDefinitions.PointFloat[] arrData, 
			int iLinePointsIndex, 
			double customPosition,
			int iLineLengthIndex)
		{
			arrData[iLinePointsIndex].Y = MathRoutines.RoundToInt(yAxis.GetValueToCoordinatesConversionResult(customPosition,fPositionStart,fPositionEnd));
			if (yAxis.m_bCustomTicksEnabled)
			{
				if (yAxis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
				{
					// Near alignment puts the tick against iEnd: with iEnd 100 and length 8, X
					// runs from 92 to 100.
					arrData[iLinePointsIndex].X = iEnd-(float)customTicks[iLineLengthIndex];
					arrData[iLinePointsIndex + 1].X = iEnd;
				}
					else if (yAxis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
				{
					// Center alignment splits the length around the midpoint: iStart 20, iEnd 100
					// and length 8 give middle 60 and X from 56 to 64.
					float middle = (iEnd + iStart) / 2f;
					arrData[iLinePointsIndex].X = middle - (float)customTicks[iLineLengthIndex] / 2;
					arrData[iLinePointsIndex + 1].X = middle + (float)customTicks[iLineLengthIndex] / 2;
				}
				else
				{
					arrData[iLinePointsIndex].X = iStart;
					arrData[iLinePointsIndex + 1].X = iStart + (float)customTicks[iLineLengthIndex];
				}

			}
			else
			{
				// Without custom ticks the line spans the full width from iStart to iEnd.
				arrData[iLinePointsIndex].X = iStart;
				arrData[iLinePointsIndex + 1].X = iEnd;
			}
			// Copying Y to the second point keeps the segment horizontal.
			arrData[iLinePointsIndex + 1].Y = arrData[iLinePointsIndex].Y;
		}

		private RenderingDefinitions.PointFloat[] GetFilteredLinePointsY(RenderingDefinitions.PointFloat[] origLinePoints, float start, float end)
		{
			// The swap lets callers pass the range in either order, so start 10 and end 5 become 5
			// to 10, inclusive at both ends.
			if (start > end)
			{
				float temp = end;
				end = start;
				start = temp;
			}
			RenderingDefinitions.PointFloat[] lPoints = new RenderingDefinitions.PointFloat[origLinePoints.Length];
			int iArraylength = origLinePoints.Length;
			int iHighestFilteredIndex = 0;
			for (int i = 0; i < iArraylength; i++)
			{
				if (start <= origLinePoints[i].Y && origLinePoints[i].Y <= end)
				{
					lPoints[iHighestFilteredIndex++] = origLinePoints[i];
			}
			}
			// Trims the buffer to the number of points kept; if none match, the result is an empty
			// array.
			Array.Resize(ref lPoints,iHighestFilteredIndex);
			return lPoints;
		}

		private RenderingDefinitions.PointFloat[] GetFilteredLinePointsX(RenderingDefinitions.PointFloat[] origLinePoints, float start, float end)
		{
			// Works like the Y filter but tests each point's X.
			if (start > end)
			{
				float temp = end;
				end = start;
				start = temp;
			}
			RenderingDefinitions.PointFloat[] lPoints = new RenderingDefinitions.PointFloat[origLinePoints.Length];
			int iArraylength = origLinePoints.Length;
			int iHighestFilteredIndex = 0;
			for (int i = 0; i < iArraylength; i++)
			{
				if (start <= origLinePoints[i].X && origLinePoints[i].X <= end)
				{
					lPoints[iHighestFilteredIndex++] = origLinePoints[i];
			}
			}
			Array.Resize(ref lPoints,iHighestFilteredIndex);
			return lPoints;
		}

	}
}
