// The chart's text-measuring delegate: declared nowhere, named by AxisBase (008) and by 011's legend
// layout (as kerwn). Written from its callers: it measures a string in a font and returns its rectangle.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
	{
		internal delegate RectangleRD delegateMeasureString(string str, SharedFont font);
	}
}
