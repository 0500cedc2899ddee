// Stand-in for the Xceed toolkit's ExpandableObjectAttribute: marks a property whose own properties a grid shows nested.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ExpandableObjectAttribute : Attribute
    {
    }
}
