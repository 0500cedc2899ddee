// gtazr: an orientation, used in ChartExtensions.cs (OrientationIndex, OrientationIndexAlt, Toggle): dfwxy and dfwxx are the
// pair that Toggle swaps; dfwxw is the one that OrientationIndexAlt maps to 0.
internal enum gtazr
{
	dfwxw,
	dfwxx,
	dfwxy,
}
