namespace ElvaRo.WinForms.Charting
{
    internal class ProcessedGraphicsPath
    {
    }
}
