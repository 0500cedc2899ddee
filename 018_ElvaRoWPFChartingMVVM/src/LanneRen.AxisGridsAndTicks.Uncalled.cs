// Out of the build: first-commit using aliases of LanneRen.AxisGridsAndTicks.cs, kept verbatim. Each names a type that no part declares
// (ElvaRo.RenderingDefinitions.Point/Rectangle/Size/SizeConverter, ElvaRo.WPF.ChartingMVVM.Polygon/Fonts.Font/Fill.Brush,
// Annotations.Label), and LanneRen.AxisGridsAndTicks.cs uses none of them (Label only in a comment), so they can't compile there.
using Point = ElvaRo.RenderingDefinitions.Point;
using Rectangle = ElvaRo.RenderingDefinitions.Rectangle;
using Size = ElvaRo.RenderingDefinitions.Size;
using SizeConverter = ElvaRo.RenderingDefinitions.SizeConverter;
using Polygon = ElvaRo.WPF.ChartingMVVM.Polygon;
using Label = ElvaRo.WPF.ChartingMVVM.Annotations.Label;
using Font = ElvaRo.WPF.ChartingMVVM.Fonts.Font;
using Brush = ElvaRo.WPF.ChartingMVVM.Fill.Brush;
