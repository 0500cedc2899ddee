// Out of the build: a first-commit using directive of AreaSeriesPolar.cs, kept verbatim. It aliases the namespace
// ElvaRo.WPF.ChartingMVVM.RenderingDefinitionsExtensionNET2, which no part declares (017 SeriesRound/SeriesBaseRound.cs,
// out of the build, holds the same line), so it can't compile there; the file never uses D2D.
using D2D = ElvaRo.WPF.ChartingMVVM.RenderingDefinitionsExtensionNET2;
