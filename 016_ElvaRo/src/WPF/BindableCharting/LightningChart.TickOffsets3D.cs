/*
 * Computes the starting offsets of a 3D axis's major and minor tick marks from the axis thickness,
 * each tick style's line length and its alignment. Both offsets start at minus the thickness and
 * change only when the passed alignment is not Outside.
 */
using PluginsPublic = ElvaRo.WPF.BindableCharting; // the namespace the chart's interface list names (IChartNode, IChartNodeInt)
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Titles;
// Main Namespace
namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener,
	PluginsPublic.IChartNode,
	PluginsPublic.IChartNodeInt,
	System.IDisposable
	{
		#region private methods
		private void TickOffsetsFromAxisAlignmentFartherEdge(Axes.Axis3DBase axis, out float majorTickOffset, out float minorTickOffset, AxisAlignment3D negativeRuleAlign)
		{
			float thicknessCur = (float)axis.m_dAxisThickness;
			majorTickOffset = -thicknessCur;
			minorTickOffset = -thicknessCur;
			// When the alignment is Outside, neither tick style is read, so both offsets stay at
			// minus the thickness.
			if(negativeRuleAlign != AxisAlignment3D.Outside)
			{
				// A null style, or an alignment other than Near or Center, leaves that offset at
				// its default. The minor block below follows the same rules.
				if(axis.m_majorTickStyle != null)
				{
					float tickLengthCur = axis.m_majorTickStyle.m_iLineLength;
					if(axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
					{
						// With thickness 2 and length 8, Near gives 2 - 8 = -6.
						majorTickOffset = (float)thicknessCur - tickLengthCur;
					}
					else if(axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					{
						// Center splits the tick around zero and ignores thickness: length 8 gives
						// -4.
						majorTickOffset = (float)(-tickLengthCur) / 2;
					}
				}
				if(axis.m_minorTickStyle != null)
				{
					float tickLengthCur = axis.m_minorTickStyle.m_iLineLength;
					if(axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
					{
						minorTickOffset = (float)thicknessCur - tickLengthCur;
					}
					else if(axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorTickOffset = (float)(-tickLengthCur) / 2;
					}
				}					
			}
		}
		#endregion private methods

	}
}
