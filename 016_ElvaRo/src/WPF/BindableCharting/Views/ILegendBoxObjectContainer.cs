/*
 * Requires one method, GetLegendBoxObject, which returns a LegendBoxObject.
 */
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting.Views
{
    internal interface ILegendBoxObjectContainer
    {
        LegendBoxObject GetLegendBoxObject();
    }
}
