/*
 * Typed collection of VolumeModel items; all behavior comes from ChildObjectCollection.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    public class VolumeModelCollection : ChildObjectCollection<VolumeModel>
    {
        public VolumeModelCollection()
        {
        }
    }
}
