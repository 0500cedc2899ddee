// Uncalled member of LegendBox3D.cs, moved here verbatim (kept out of the build): nothing calls it, and it is written on
// ChartUtils.CreateGDILegendBox3DObject, declared nowhere (GDILegendBox was an empty session stub for its return type).
// The README lists this file.
namespace ElvaRo.WinForms.Charting.Views.View3D
{
	public partial class LegendBox3D
	{
		internal GDILegendBox FinalTest_GetMainLegendBox()
		{
			return ChartUtils.CreateGDILegendBox3DObject(this.m_enumCategorization);
		}
	}
}
