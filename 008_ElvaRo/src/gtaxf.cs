// gtaxf: how a legend box groups its items, declared in no part. Written from its callers in
// ChartExtensions.cs (ToLegendGrouping, PolarToLegendGrouping) and Droplets.cs (LegendItemGroup):
// no grouping, by axes (polar), by series type, by Y axes.
internal enum gtaxf
{
	yhsbp,
	yhsbq,
	yhsbr,
	yhsbs,
}
