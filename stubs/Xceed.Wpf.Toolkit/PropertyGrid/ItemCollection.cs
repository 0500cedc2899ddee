// Stand-in for the Xceed toolkit's ItemCollection: the values offered for a property, each with a display text.
using System.Collections.Generic;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public class ItemCollection : List<Item>
    {
        /// <summary>Adds a value shown as its own text.</summary>
        public void Add(object value)
        {
            Add(value, value == null ? string.Empty : value.ToString());
        }

        public void Add(object value, string displayName)
        {
            Add(new Item { Value = value, DisplayName = displayName });
        }
    }
}
