// Written from its callers: View3DBase declares a field of this type (m_sortedObjectsCache) and its OnPropertyChanged clears
// it to null on camera and dimension changes; no part declares the class (008 has the same empty written form) and nothing
// reads the field or calls a member, so it holds none.
namespace ElvaRo.WPF.Charting.Views.View3D
{
    internal class SortedObjectsCache
    {
    }
}
