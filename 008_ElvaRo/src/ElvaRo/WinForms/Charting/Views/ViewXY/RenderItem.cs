namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class RenderItem
    {
    }
}
