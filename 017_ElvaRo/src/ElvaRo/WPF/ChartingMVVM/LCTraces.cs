namespace ElvaRo.WPF.ChartingMVVM
{
}
