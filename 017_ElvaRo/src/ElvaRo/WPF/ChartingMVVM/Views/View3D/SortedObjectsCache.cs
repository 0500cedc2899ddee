// SortedObjectsCache: View3DBase declares a field of this type (m_sortedObjectsCache) and its OnPropertyChanged clears
// it to null on camera and dimension changes; nothing reads the field or calls a member, so the class holds none.
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    internal class SortedObjectsCache
    {
    }
}
