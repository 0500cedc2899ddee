/*
 * Holds the float location of a point label with its horizontal and vertical alignment.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using System;

internal class PointLabelPlacement
{
	[NonSerialized]
	internal ElvaRo.RenderingDefinitions.PointFloat Location;
	internal ElvaRo.WPF.Charting.Alignment HorizontalAlignment;
	internal ElvaRo.WPF.Charting.Alignment VerticalAlignment;
}
