/*
 * Converts ColorRD values to and from strings, byte arrays and InstanceDescriptor. ConvertFrom and
 * ParseColor read a string as one, three or four integers split on the culture's list separator.
 * ConvertTo first turns its input, whether a string, bytes or a ColorRD, into one ColorRD, and
 * then builds the requested output from it. Byte output is always laid out as A, R, G, B. The two
 * private byte helpers wrap an oevsn serializer around a memory stream.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using ElvaRo.RenderingDefinitions;

internal class ColorRDValueConverter : TypeConverter {
    public ColorRDValueConverter() {
    }
    /// <summary>
    /// Strings and byte arrays are accepted directly; any other source type is left to the base
    /// converter.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
        if (sourceType == typeof(string) || sourceType == typeof(byte[]))
            return true;
        return base.CanConvertFrom(context, sourceType);
    }
    /// <summary>
    /// InstanceDescriptor is also offered, so design-time code serialization can rebuild a color as
    /// a method call.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
        if (destinationType == typeof(string) || destinationType == typeof(byte[]))
            return true;
        if (destinationType == typeof(InstanceDescriptor))
            return true;
        return base.CanConvertTo(context, destinationType);
    }
    /// <summary>
    /// Byte arrays are mapped by their length, ColorRD values are returned unchanged, and anything
    /// else is read as a string. For example, with a comma separator "10,20,30" splits into three
    /// ints and goes to FromArgb(10, 20, 30), while "42" has no separator and becomes new
    /// ColorRD(42).
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
        if (value is byte[]) {
            byte[] bytes = value as byte[];
            // The bytes go to FromArgb in array order; any length other than 1, 3 or 4 returns
            // ColorRD.Empty rather than throwing.
            switch (bytes.Length) {
                case 1:
                    return ColorRD.FromArgb((int)bytes[0]);
                case 3:
                    return ColorRD.FromArgb((int)bytes[0], (int)bytes[1], (int)bytes[2]);
                case 4:
                    return ColorRD.FromArgb((int)bytes[0], (int)bytes[1], (int)bytes[2], (int)bytes[3]);
                default:
                    return ColorRD.Empty;
            }
        }
        if (value is ColorRD) {
            return (ColorRD)value;
        }
        string text = value as string;
        TypeConverter intConverter = TypeDescriptor.GetConverter(typeof(int));
        if (culture == null) {
            culture = CultureInfo.CurrentCulture;
        }
        // Only the first character of the culture's list separator is used, so the same text can
        // parse differently under a culture with another separator.
        char separator = culture.TextInfo.ListSeparator[0];
        if (text.IndexOf(separator) == -1) {
            return new ColorRD((int)intConverter.ConvertFromString(text));
        }
        string[] parts = text.Split(separator);
        int[] values = new int[parts.Length];
        for (int i = 0; i < values.Length; i++)
            values[i] = (int)intConverter.ConvertFromString(parts[i]);
        switch (parts.Length) {
            case 1:
                return ColorRD.FromArgb(values[0]);
            case 3:
                return ColorRD.FromArgb(values[0], values[1], values[2]);
            case 4:
                return ColorRD.FromArgb(values[0], values[1], values[2], values[3]);
            default:
                // Two parts, or more than four, fall back to the base converter here, while
                // ParseColor returns Empty for the same text.
                return base.ConvertFrom(context, culture, value);
        }
    }
    /// <summary>
    /// Works in two steps: the input is first turned into one ColorRD, then the destination type
    /// picks the output form. Input of any other type leaves the color as ColorRD.Empty.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
        ColorRD color = ColorRD.Empty;
        if (value is string) {
            color = ParseColor(value as string, culture);
        }
        else if (value is byte[]) {
            byte[] bytes = value as byte[];
            switch (bytes.Length) {
                case 3:
                    // A fixed 255 is passed ahead of the three bytes and takes the leading
                    // constructor slot, which the four-byte case fills from bytes[0].
                    color = (new ColorRD((byte)255, bytes[0], bytes[1], bytes[2]));
                    break;
                case 4:
                    color = (new ColorRD(bytes[0], bytes[1], bytes[2], bytes[3]));
                    break;
                default:
                    color = ColorRD.Empty;
                    break;
            }
        }
        else if (value is ColorRD) {
            color = (ColorRD)value;
        }
        // Always four bytes in A, R, G, B order, even when the color came from a three-byte array.
        if (destinationType == typeof(byte[])) {
            return new byte[] { color.A, color.R, color.G, color.B };
        }
        if (destinationType == typeof(ColorRD)) {
            return color;
        }
        if (destinationType == typeof(string)) {
            return color.ToString();
        }
        if (destinationType == typeof(InstanceDescriptor)) {
            MemberInfo method = null;
            object[] arguments = null;
            // The ColorRD method is looked up by a name taken from the string table and must
            // accept four int parameters; the color's A, R, G and B go to it in that order.
            method = typeof(ElvaRo.RenderingDefinitions.ColorRD).GetMethod(oewed.ehclu(3576), new Type[] { typeof(int), typeof(int), typeof(int), typeof(int) });
            arguments = new object[] { color.A, color.R, color.G, color.B };
            return new InstanceDescriptor(method, arguments);
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
    /// <summary>
    /// Parses the same way as the string path in ConvertFrom, except that unsupported part counts
    /// give ColorRD.Empty. A null culture falls back to the current culture.
    /// </summary>
    private ElvaRo.RenderingDefinitions.ColorRD ParseColor(string text, System.Globalization.CultureInfo culture) {
        if (culture == null) {
            culture = System.Globalization.CultureInfo.CurrentCulture;
        }
        System.ComponentModel.TypeConverter intConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(int));
        char separator = culture.TextInfo.ListSeparator[0];
        if (text.IndexOf(separator) == -1) {
            return new ElvaRo.RenderingDefinitions.ColorRD((int)intConverter.ConvertFromString(text));
        }
        string[] parts = text.Split(separator);
        int[] values = new int[parts.Length];
        for (int i = 0; i < values.Length; i++)
            values[i] = (int)intConverter.ConvertFromString(parts[i]);
        switch (parts.Length) {
            case 1:
                return ElvaRo.RenderingDefinitions.ColorRD.FromArgb(values[0]);
            case 3:
                return ElvaRo.RenderingDefinitions.ColorRD.FromArgb(values[0], values[1], values[2]);
            case 4:
                return ElvaRo.RenderingDefinitions.ColorRD.FromArgb(values[0], values[1], values[2], values[3]);
            default:
                return ElvaRo.RenderingDefinitions.ColorRD.Empty;
        }
    }
    /// <summary>
    /// Wraps the byte array in a memory stream, reads an oevsn.ItemDataSet from it and passes that
    /// to oevsn.egrha. The stream and the serializer are disposed after the read.
    /// </summary>
    private object DeserializeFromBytes(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
        oevsn serializer = new oevsn();
        serializer.egrgs = oevsn.epbie.egrhf;
        System.IO.MemoryStream stream = new System.IO.MemoryStream(value as byte[]);
        var result = oevsn.egrha(oevsn.ItemDataSet.egrhi(stream));
        stream.Dispose();
        serializer.Dispose();
        return result;
    }
    /// <summary>
    /// Builds a data set from value with the configured serializer and writes it into a memory
    /// stream.
    /// </summary>
    private byte[] SerializeToBytes(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
        oevsn serializer = new oevsn();
        serializer.egrgs = oevsn.epbie.egrhf;
        oevsn.ItemDataSet dataSet = serializer.egrgx(value);
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        dataSet.egrhh(stream);
        // The stream is rewound after writing so Read copies it from the start; left at the end,
        // Read would copy nothing and the array would stay all zeros.
        stream.Position = 0;
        byte[] bytes = new byte[stream.Length];
        stream.Read(bytes, 0, (int)stream.Length);
        stream.Dispose();
        serializer.Dispose();
        return bytes;
    }
}
