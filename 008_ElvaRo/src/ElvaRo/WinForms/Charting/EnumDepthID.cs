namespace ElvaRo.WinForms.Charting
{
    internal enum EnumDepthID
    {
        Back,
        Front
    }
}
