// ChangeNotifyParam: the change-flag bits that ViewXY's change handler (ViewXY.PropertyChanged.cs) tests.
// APPEARANCE = 16u: the bit that asks for the legend box icons to be freed.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	internal enum ChangeNotifyParam : uint
	{
		PROPERTY = 4u,
		VALUES = 8u,
		APPEARANCE = 16u,
		DRAWDATA = 32u,
		PLACEMENT = 64u,
		RANGE = 128u,
		MOVEDFROMATOB = 8192u,
		FULLREDRAW = 16384u,
		CHANGEOVERRIDE = 65536u,
		MARKERTEXT = 131072u,
		MARKERLAYOUT = 262144u,
	}
}
