using System.Windows;
using System.Windows.Threading;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
   /// <summary>
   /// Tile layer collection class.
   /// </summary>
   public class TileLayerCollection : ChildObjectCollection<TileLayer>
   {
      /// <exclude />
      public TileLayerCollection()
      {

      }
   }
}
