namespace ElvaRo.WinForms.Charting
{
    internal enum ModifiedByComponent
    {
        MODIFIEROWNER
    }
}
