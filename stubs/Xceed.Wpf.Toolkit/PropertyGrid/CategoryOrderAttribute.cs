// Stand-in for the Xceed toolkit's CategoryOrderAttribute: the display order of a category in a property grid.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CategoryOrderAttribute : Attribute
    {
        public CategoryOrderAttribute()
        {
        }

        public CategoryOrderAttribute(string name, int order)
        {
            Name = name;
            Order = order;
        }

        public virtual string Name { get; protected set; }

        public int Order { get; protected set; }
    }
}
