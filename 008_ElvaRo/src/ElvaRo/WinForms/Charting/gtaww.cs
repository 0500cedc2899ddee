// gtaww: declared nowhere; written from its callers (ChartExtensions.ToPointInt, View3D.3, ViewXY.8), which name it in the
// global namespace: how a point is rounded to whole pixels. Only the members that they use. The first-commit callers pass
// rcjfg where 016's same statements pass RoundingType.Direct, and ToPointInt's truncating case is rcjfi (016's Direct case),
// so the two names stand for one member.
internal enum gtaww
{
	rcjfg,
	rcjfi = rcjfg,
	rcjfj
}
