// Stand-in for the Xceed toolkit's Item: one value offered by an IItemsSource, with its display text.
namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public class Item
    {
        public string DisplayName { get; set; }

        public object Value { get; set; }
    }
}
