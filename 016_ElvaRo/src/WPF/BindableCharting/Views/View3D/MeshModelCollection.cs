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
