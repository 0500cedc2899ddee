/*
 * Child-object collection of TileLayer items with no added members.
 */
namespace ElvaRo.WPF.BindableCharting.Maps
{
    public class TileLayerCollection : ChildObjectCollection<TileLayer>
    {
        #region Constructors
        public TileLayerCollection()
        {
        }

        #endregion Constructors
    }
}
