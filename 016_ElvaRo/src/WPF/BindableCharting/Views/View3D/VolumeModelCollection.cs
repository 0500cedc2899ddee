/*
 * Gives VolumeModel items a named, non-generic collection type with only an empty constructor.
 */
namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    public class VolumeModelCollection : ChildObjectCollection<VolumeModel>
    {
        public VolumeModelCollection() { }
    }
}
