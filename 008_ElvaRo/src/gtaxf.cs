// gtaxf: how a legend box groups its items, used in ChartExtensions.cs (ToLegendGrouping, PolarToLegendGrouping) and
// Droplets.cs (LegendItemGroup): no grouping, by axes (polar), by series type, by Y axes.
internal enum gtaxf
{
	yhsbp,
	yhsbq,
	yhsbr,
	yhsbs,
}
