using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Type converter that shows an object's properties in a property grid, in name order.
    /// </summary>
    [Serializable]
    [Description("General type converter.")]
    internal class GeneralTypeConverterEngine : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort(new string[0]);
        }
    }
}
