/*
 * Type converter used by the chart option classes. It lets a property grid expand an object into
 * its sorted properties, and it adds conversion to and from byte arrays. The object tree is
 * written with TreeBinarySerializer to an item data set and copied out of a memory stream as
 * bytes. Bytes are turned back into an object by reading an item data set from a stream over the
 * array and deserializing it. Every other conversion is passed on to the base TypeConverter.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
namespace ElvaRo.WinForms.Charting.TypeConverters
{
	/// <summary>
	/// General converter which adds functionality.
	/// </summary>
	[Description("General type converter.")]
    [Serializable]
    public class GeneralTypeConverter : TypeConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,	System.Attribute[] attributes)
        {
            // Sorting with an empty name list orders all properties alphabetically, and the filter
            // attributes supplied by the grid are honoured.
            return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort(new string[0]);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Returning true lets the grid call GetProperties and show the object as expandable.
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A null input converts to null without consulting the base converter.
            if (value == null) return null;

            // Byte arrays are always deserialized into whatever object type they hold; the
            // requested type is not checked.
            if (value is byte[]) return DoConvertFromBinary(context, culture, value, typeof(object));

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(byte[]))
            {
                byte[] objBin = DoConvertToBinary(context, culture, value, destinationType);
                // A null or empty result counts as unsupported, so callers get
                // NotSupportedException instead of an empty array.
                if (objBin == null || objBin.Length == 0) throw new System.NotSupportedException("No converter for this type.");
                return objBin;
            }

            // A byte-array value is deserialized whatever destinationType asks for, so the result
            // may not be of that type.
            if (value is byte[]) return DoConvertFromBinary(context, culture, value, destinationType);

            return base.ConvertTo(context, culture, value, destinationType);
        }

        object DoConvertFromBinary(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            TreeBinarySerializer serializer = new TreeBinarySerializer();
            serializer.SerializationSelection = TreeBinarySerializer.SerializedThings.All;
            MemoryStream mem = new MemoryStream(value as byte[]);
            // The object comes from the static Deserialize applied to an item data set read from
            // the start of the byte array.
            object retVal = TreeBinarySerializer.Deserialize(TreeBinarySerializer.ItemDataSet.ReadFrom(mem));
            mem.Dispose();
            serializer.Dispose();
            return retVal;
        }

        byte[] DoConvertToBinary(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            TreeBinarySerializer serializer = new TreeBinarySerializer();
            serializer.SerializationSelection = TreeBinarySerializer.SerializedThings.All;
            TreeBinarySerializer.ItemDataSet set = serializer.Serialize(value);
            MemoryStream mem = new MemoryStream();
            set.WriteTo(mem);
            // The stream must be rewound after writing; otherwise Read starts at the end and
            // copies no bytes.
            mem.Position = 0;
            byte[] objBin = new byte[mem.Length];
            mem.Read(objBin, 0, (int)mem.Length);
            mem.Dispose();
            serializer.Dispose();
            return objBin;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            bool ok = base.CanConvertFrom(context, sourceType);
            // Byte arrays are accepted even when the base converter refuses them. Other source
            // types keep the base answer.
            if (sourceType == typeof(byte[])) return true;
            return ok;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            bool ok = base.CanConvertTo(context, destinationType);
            if (destinationType == typeof(byte[])) return true;
            return ok;
        }

        [Conditional("DEBUG_LAUNCH_ON_CASES")]
        void DebugBreak()
        {
            Debugger.Launch();
        }
    }
}
