namespace ElvaRo.WinForms.Charting.Titles
{
    internal interface IClassFactory
    {
    }
}
