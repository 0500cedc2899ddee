// ViewRoundBase: a member that nothing uses: the static constructor, moved verbatim from
// ViewRoundBase.cs (the 017 join). It overrides the metadata of ViewBase.MarginsProperty with the callbacks ViewBase.mtxnz/mtxoa;
// no 015/023 file declares that dependency property or those callbacks (015 ViewBase.Margins is a CLR property), so it registers
// nothing that any part reads. Kept out of the build (exclude.txt); the README names it as an uncalled member on names no part declares.
using System.Windows;

namespace ElvaRo.WPF.Charting.Views.ViewRound
{
	public abstract partial class ViewRoundBase : View2D
	{
		static ViewRoundBase()
		{
			// The default margins given here must match the value assigned in Construct. Otherwise
			// a freshly built view and a view reset to the metadata default would report different
			// margins.
			ViewBase.MarginsProperty.OverrideMetadata(typeof(ViewRoundBase), new PropertyMetadata(
				new Thickness(10d, 30d, 10d, 10d),
				new PropertyChangedCallback(ViewBase.mtxnz),
				new CoerceValueCallback(new ChartNode.CoerceChartNodeCallback(ViewBase.mtxoa).Invoke)));
		}
	}
}
