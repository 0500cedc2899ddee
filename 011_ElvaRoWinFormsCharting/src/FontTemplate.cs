namespace ElvaRo.WinForms.Charting
{
    internal class FontTemplate
    {
    }
}
