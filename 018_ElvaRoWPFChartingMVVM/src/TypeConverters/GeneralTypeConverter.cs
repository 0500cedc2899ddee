using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using ElvaRo.WPF.ChartingMVVM.Serialization;
using System.Diagnostics;

namespace ElvaRo.WPF.ChartingMVVM.TypeConverters
{
  /// <summary>
  /// Exposes sorted properties for editing and converts objects to and from byte arrays.
  /// </summary>
  [Serializable]
  [Description("General type converter.")]
  public class GeneralTypeConverter : TypeConverter
  {
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
    {
      // Sorting with an empty name list orders properties alphabetically by name.
      return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort(new string[0]);
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value == null) return null;

      // Byte arrays are always deserialized as a tree. The requested type is not used to choose
      // the result.
      if (value is byte[]) return From_ByteArray(context, culture, value, typeof(object));

      return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(byte[]))
      {
        byte[] aBytes = To_ByteArray(context, culture, value, destinationType);
        // An empty or null byte result is treated as failure and throws rather than returning
        // empty data.
        if (aBytes == null || aBytes.Length == 0)
          throw new NotSupportedException("Unexpected result when attempting to serialize object to byte array.");
        return aBytes;
      }
      else if (value is byte[]) return From_ByteArray(context, culture, value, destinationType);

      return base.ConvertTo(context, culture, value, destinationType);
    }

    private object From_ByteArray(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      TreeBinarySerializer serializer = new TreeBinarySerializer();
      MemoryStream bin = new MemoryStream(value as byte[]);

      TreeBinarySerializer.ItemDataSet set = TreeBinarySerializer.ItemDataSet.Load(bin);
      object ret = serializer.Deserialize(set);

      bin.Dispose();
      serializer.Dispose();

      return ret;
    }

    private byte[] To_ByteArray(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      TreeBinarySerializer serializer = new TreeBinarySerializer();
      TreeBinarySerializer.ItemDataSet itemSet = serializer.Serialize(value);

      MemoryStream stream = new MemoryStream();
      itemSet.Save(stream);

      // Rewinds the stream so the whole saved content is copied out.
      stream.Position = 0;
      byte[] bytes = new byte[stream.Length];
      stream.Read(bytes, 0, (int)stream.Length);
      stream.Dispose();
      serializer.Dispose();

      return bytes;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      bool canConvert = base.CanConvertFrom(context, sourceType);

      // byte[] is accepted whatever the base converter reports.
      if (sourceType == typeof(byte[])) return true;

      return canConvert;
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      bool canConvert = base.CanConvertTo(context, destinationType);

      if (destinationType == typeof(byte[])) return true;

      return canConvert;
    }

    /// <summary>
    /// Calls to this method are compiled only when DEBUG_LAUNCH_ON_CASES is defined.
    /// </summary>
    [Conditional("DEBUG_LAUNCH_ON_CASES")]
    private void Launch()
    {
      Debugger.Launch();
    }
  }
}
