// SortedObjectsCache: joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/Views/View3D/SortedObjectsCache.cs (017 and 018 hold none), with
// this flavour's namespace; 017 View3DBase declares the same m_sortedObjectsCache field.
// Written from its callers: View3DBase declares a field of this type (m_sortedObjectsCache) and its OnPropertyChanged clears
// it to null on camera and dimension changes; no part declares the class (008 has the same empty written form) and nothing
// reads the field or calls a member, so it holds none.
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    internal class SortedObjectsCache
    {
    }
}
