// gtaww: how a point is rounded to whole pixels (ChartExtensions.ToPointInt, View3D.ScreenCoords, ViewXY.WheelAndPan name it in the global
// namespace). Only the members used. rcjfg and rcjfi (ToPointInt's truncating case, RoundingType.Direct) stand for one member.
internal enum gtaww
{
	rcjfg,
	rcjfi = rcjfg,
	rcjfj
}
