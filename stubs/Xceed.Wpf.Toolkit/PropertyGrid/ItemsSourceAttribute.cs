// Stand-in for the Xceed toolkit's ItemsSourceAttribute: names the IItemsSource that lists a property's choices.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ItemsSourceAttribute : Attribute
    {
        public ItemsSourceAttribute(Type type)
        {
            if (type == null || !typeof(IItemsSource).IsAssignableFrom(type))
            {
                throw new ArgumentException("The type must implement IItemsSource.", nameof(type));
            }
            Type = type;
        }

        public Type Type { get; }
    }
}
