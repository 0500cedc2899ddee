// ViewFrameBox: the 3D view's frame-box node, declared in no part. 008's View3D creates it under this name
// (View3D.cs, `new Components.ViewFrameBox(this, m_frameBoxInt)`) and as _3dClickTest (View3D.5's OnDeserialized), and
// keeps it in natxx; it is 016's FrameBoxObject (View3D.cs CreateFrameBox / View3D.7 OnDeserialized, same constructor),
// here on 008's first-commit SettingsChartNode (ChartNode.cs), which follows the FrameBox settings as 016's
// DrawableBGListenerNode does. Only the members the built callers use: its drawing (016 Draw/MakeDD) is reached only from
// the out-of-build View3D.6.Uncalled.cs DrawGraphic, so it builds no draw data and has none to free.
using ElvaRo.WinForms.Charting.Views.View3D;

namespace ElvaRo.WinForms.Charting.Components
{
	internal class ViewFrameBox : SettingsChartNode
	{
		internal ViewFrameBox(IChartNode owner, FrameBox settings)
			: base(owner, settings)
		{
		}

		internal override void FreeDrawData()
		{
		}

		public override string ToString()
		{
			return "";
		}
	}
}
