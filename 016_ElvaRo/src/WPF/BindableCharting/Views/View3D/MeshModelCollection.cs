// Joined from 018_ElvaRoWPFChartingMVVM/src/Views/View3D/View3D.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Typed collection of MeshModel items, inheriting ChildObjectCollection behaviour.
    /// </summary>
    public class MeshModelCollection : ChildObjectCollection<MeshModel>
    {
        public MeshModelCollection() : base() { }
    }
}
