namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal enum DirtyObjectListMode
    {
        All
    }
}
