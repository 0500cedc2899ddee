/*
 * Declares a collection type that holds StencilArea child objects.
 */
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    public class StencilAreaCollection : ChildObjectCollection<StencilArea>
    {
        public StencilAreaCollection() : base()
        {

        }
    }
}
