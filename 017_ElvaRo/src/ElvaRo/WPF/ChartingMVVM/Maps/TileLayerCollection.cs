/*
 * A typed collection of TileLayer children that adds nothing to its ChildObjectCollection base.
 */
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    public class TileLayerCollection : ChildObjectCollection<TileLayer>
    {
        public TileLayerCollection() : base()
        {
        }
    }
}
