namespace ElvaRo.WinForms.Charting
{
    internal enum DrawMethod
    {
        Internal
    }
}
