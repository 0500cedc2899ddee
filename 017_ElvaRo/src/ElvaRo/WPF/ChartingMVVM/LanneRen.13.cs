/*
 * Works out where the major and minor tick marks of a 3D axis start, relative to the axis line,
 * from each tick style's line length and alignment. Both helpers return their two offsets through
 * out parameters. A null tick style leaves its offset at the helper's starting value.
 */
using System;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// WPF Chart control.
	/// </summary>
	public sealed partial class LanneRen : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{		
		/// <summary>
		/// When the alignment is Min, a Near tick gets offset minus its length, a Center tick gets
		/// minus half its length, and a Far tick stays at 0; any other alignment gives Far the role
		/// that Near had. For example, a Center tick of length 6 gives -3.
		/// </summary>
		private void CalculateTickStartOffsets(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase axis, out float majorTickOffset, out float minorTickOffset, AxisAlignment3D alignment)
		{
			float fTickLength = 0f;
			float fMinorTickLength = 0f;
			// Zero is kept when a style is null or its alignment matches neither tested case.
			majorTickOffset = 0f;
			minorTickOffset = 0f;
			if (alignment == AxisAlignment3D.Min)
			{
				if (axis.m_majorTickStyle != null)
				{
					fTickLength = axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
					{
						majorTickOffset = -fTickLength;
					}
					else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					{
						majorTickOffset = -fTickLength / 2;
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					fMinorTickLength = axis.m_minorTickStyle.m_iLineLength;
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
					{
						minorTickOffset = -fMinorTickLength;
					}
					else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorTickOffset = -fMinorTickLength / 2;
					}
				}
			}
			else
			{
				if (axis.m_majorTickStyle != null)
				{
					fTickLength = axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
					{
						majorTickOffset = -fTickLength;
					}
					else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					{
						majorTickOffset = -fTickLength / 2;
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					fMinorTickLength = axis.m_minorTickStyle.m_iLineLength;
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
					{
						minorTickOffset = -fMinorTickLength;
					}
					else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorTickOffset = -fMinorTickLength / 2;
					}
				}
			}
		}

		/// <summary>
		/// Both offsets start at minus the axis thickness, and that value stands for Outside
		/// alignment, for a null style, and for Far ticks.
		/// </summary>
		private void CalculateAxisTickStartOffsets(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase axis, out float majorTickOffset, out float minorTickOffset, AxisAlignment3D alignment)
		{
			float fAxisHeight = (float)axis.m_dAxisThickness;
			majorTickOffset = -fAxisHeight;
			minorTickOffset = -fAxisHeight;
			if (alignment != AxisAlignment3D.Outside)
			{
				if (axis.m_majorTickStyle != null)
				{
					float fTickLength = axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
					{
						// For example, thickness 2 with a Near tick of length 5 gives 2 - 5 = -3.
						majorTickOffset = fAxisHeight - fTickLength;
					}
					else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					{
						// A Center tick straddles the line by half its length and ignores the
						// thickness.
						majorTickOffset = -fTickLength / 2;
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					float fMinorTickLength = axis.m_minorTickStyle.m_iLineLength;
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
					{
						minorTickOffset = fAxisHeight - fMinorTickLength;
					}
					else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorTickOffset = -fMinorTickLength / 2;
					}
				}
			}
		}
	}
}
