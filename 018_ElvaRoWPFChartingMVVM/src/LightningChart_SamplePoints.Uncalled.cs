// Out of the build: a first-commit using directive of LightningChart_SamplePoints.cs, kept verbatim. It names
// ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout as a namespace; AxisLayout is a class (018 Views/ViewXY/AxisLayout.cs) and no
// part declares such a namespace, so it can't compile there; the file uses no type from it.
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout;
