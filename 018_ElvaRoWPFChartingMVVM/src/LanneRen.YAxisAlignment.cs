// AddYAxisToList: the step of the margin pass (LanneRen.AxesLayout.cs :931/:952) that sets one Y axis's side alignment.
// Alignment.ToDiv() is written out at its one use.
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
		private void AddYAxisToList(AxisY axisY, AxisLayout axisLayout, bool bRightLoc)
		{
			Alignment alignment = Alignment.Center;
			bool bAssignAlignmentForParts = axisY.m_majorTickStyle != null;

			if (axisLayout.m_YAxisAutoPlacement != YAxisAutoPlacement.Off)
			{
				alignment = bRightLoc ? Alignment.Far : Alignment.Near;
				if (bAssignAlignmentForParts)
				{
					axisY.m_majorTickStyle.m_enumAlignment = alignment;
				}
				if (axisY.m_minorTickStyle != null)
					axisY.m_minorTickStyle.m_enumAlignment = alignment;

				// ToDiv: Center 0.5, Near 1.0, Far 0.0.
				axisY.m_dPositionInPercents = (1.0 - (alignment == Alignment.Center ? 0.5 : alignment == Alignment.Near ? 1.0 : 0.0)) * 100.0;
				axisY.m_enumAlignment = (AlignmentHorizontal)alignment;
				bAssignAlignmentForParts = true;
			}
			else if (bAssignAlignmentForParts)
				alignment = axisY.m_majorTickStyle.m_enumAlignment;

			if (bAssignAlignmentForParts)
			{
				if (axisLayout.m_bYAxisTitleAutoplacement)
				{
					if (axisY.m_title != null)
						axisY.m_title.m_enumHorizAlign = alignment.ToYAxisTitleAlignmentHorizontal();
					if (axisY.m_units != null)
						axisY.m_units.m_enumHorizAlign = alignment.ToYAxisTitleAlignmentHorizontal();
				}
			}
		}
	}
}
