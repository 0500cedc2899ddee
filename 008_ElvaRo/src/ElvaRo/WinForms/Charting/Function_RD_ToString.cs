namespace ElvaRo.WinForms.Charting
{
    internal delegate string Function_RD_ToString(double value);
}
