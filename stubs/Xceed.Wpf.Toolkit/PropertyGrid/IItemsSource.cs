// Stand-in for the Xceed toolkit's IItemsSource: lists the values a property grid offers for a property.
namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public interface IItemsSource
    {
        ItemCollection GetValues();
    }
}
