namespace ElvaRo.WinForms.Charting
{
    internal enum KeyCode
    {
        None
    }
}
