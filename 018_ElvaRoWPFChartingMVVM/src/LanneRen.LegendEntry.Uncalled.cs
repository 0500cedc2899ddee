// Out of the build: a first-commit using directive of LanneRen.LegendEntry.cs, kept verbatim. It aliases
// ElvaRo.RenderingDefinitions.SweepDirection, which no part declares; LanneRen.LegendEntry.cs uses no SweepDirection.
using SweepDirection = ElvaRo.RenderingDefinitions.SweepDirection;
