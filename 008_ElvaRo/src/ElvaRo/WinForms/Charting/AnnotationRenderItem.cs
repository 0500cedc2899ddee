namespace ElvaRo.WinForms.Charting
{
    internal class AnnotationRenderItem
    {
    }
}
