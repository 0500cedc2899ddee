// LightningChart: a member that nothing calls: moved verbatim from LanneRen.LayoutAndGradients.cs
// (DpiRaiseTextRenderMethodMode). Private, no override/handler/event use; no file in 015/023 (nor XAML) calls it, and
// GraphicsTextRenderMethod, RenderOptionsCommon.rblnm and the chart's rbjbk/rbjbj are declared in no part. Kept out of the
// build (exclude.txt); the README names it as an uncalled member on names no part declares.
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart
	{
		private void DpiRaiseTextRenderMethodMode(int theOne, int theOther, ref bool redirectToFastMode, ref int redirectFastMode, ref GraphicsTextRenderMethod redirectToHiQualityMode)
		{
			if (m_renderOptions != null)
			{
				redirectFastMode = m_renderOptions.rblnm;
			}
			// Only the pair theOne 2 and theOther 1 changes the outputs. Otherwise only
			// redirectFastMode may change, and only when render options exist.
			if (theOther == 1 && theOne == 2)
			{
				redirectToHiQualityMode = rbjbk;
				// This raises redirectFastMode to a minimum and never lowers it.
				if (redirectFastMode < rbjbj)
				{
					redirectFastMode = rbjbj;
				}
				redirectToFastMode = true;
			}
		}
	}
}
