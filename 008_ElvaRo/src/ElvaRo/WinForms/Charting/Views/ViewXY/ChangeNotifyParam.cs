// ChangeNotifyParam: the change-flag bits that ViewXY's change handler (ViewXY.12.cs) tests; declared in no
// part. Written from that handler: each value is the bit that 016's copy of the same handler
// (016_ElvaRo/src/WPF/BindableCharting/Views/ViewXY/ViewXY.10.cs, ChildPropertyChanged) tests at the same place.
// APPEARANCE = 16u: 016 tests 16u at the same place (the bit that asks for the legend box icons to be freed).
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
