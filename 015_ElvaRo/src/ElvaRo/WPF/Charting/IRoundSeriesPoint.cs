// Written from its callers (VisualObjects.cs: PolarSeriesPoint, SmithSeriesPoint list it among their interfaces): declared
// nowhere in 015/023; no member of it is used (008's WinForms flavour fills the same gap the same way).
namespace ElvaRo.WPF.Charting
{
    public interface IRoundSeriesPoint
    {
    }
}
