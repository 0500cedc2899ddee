namespace ElvaRo.WinForms.Charting
{
    internal class ToolPoolRD
    {
    }
}
