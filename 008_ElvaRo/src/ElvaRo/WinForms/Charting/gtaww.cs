// gtaww: declared nowhere; written from its callers (ChartExtensions.ToPointInt, View3D.3, ViewXY.8), which name it in the
// global namespace: how a point is rounded to whole pixels. Only the members that they use.
internal enum gtaww
{
	rcjfg,
	rcjfi,
	rcjfj
}
