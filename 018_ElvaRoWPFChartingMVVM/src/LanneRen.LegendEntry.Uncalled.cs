// Out of the build: a first-commit using directive of LanneRen.26.cs, kept verbatim. It aliases
// ElvaRo.RenderingDefinitions.SweepDirection, which no part declares; LanneRen.26.cs uses no SweepDirection.
using SweepDirection = ElvaRo.RenderingDefinitions.SweepDirection;
