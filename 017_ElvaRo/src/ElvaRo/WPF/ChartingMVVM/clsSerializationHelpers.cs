/*
 * Gathers XAML serialization support: a column width attribute, a helper class that numbers its
 * instances, writes a log and tags objects with a width, a serializable tree of item records, and
 * ColorRDConverter. The converter moves colors between strings, byte arrays, ColorRD values and
 * InstanceDescriptor. Strings are split at the first character of the culture's list separator,
 * and each part is parsed as an integer; byte arrays carry 1, 3 or 4 channel values. ConvertTo
 * first turns its input into a ColorRD and then emits the requested type.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using System.Reflection;
using ElvaRo.RenderingDefinitions;

using System.Globalization;
using System.ComponentModel.Design.Serialization;
using ElvaRo.WPF.ChartingMVVM;


namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Attribute class to present the width of a column in pixels
    /// </summary>
    internal class ColumnWidthAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="width">Width of the column</param>
        public ColumnWidthAttribute(int width)
        {
            // ColumnIndex is not set by this constructor and keeps its default of 1.
            Width = width;
        }
        /// <summary>
        /// REquired width of the column
        /// </summary>
        public int Width;
        /// <summary>
        /// Column index in the parent control
        /// </summary>
        public int ColumnIndex = 1;
    }
    /// <summary>
    /// Class of helping method for serialization of XAML resources
    /// </summary>
    internal class SerializationHelpers : IDisposable
    {
        #region ItemDataSet

        /// <summary>
        /// Holds the serialized data of one item and its child items.
        /// </summary>
        [Serializable()]
        internal class ItemDataSet
        {
            public string TypeName = "";
            public string ItemName = "";
            /// <summary>
            /// ItemKinds is a flags enum, so one record may be marked Primary, Secondary, or both,
            /// which is the value 3.
            /// </summary>
            public ItemKinds ItemType;

            public byte[] BinDump;
            public bool Null;
            public bool Skipped;
            public bool Collection;
            /// <summary>
            /// Each child is itself an ItemDataSet, so records nest into a tree.
            /// </summary>
            public ItemDataSet[] Childs;

            public override string ToString()
            {
                string txt = "";
                // The label starts with ItemName when one is set and falls back to TypeName
                // otherwise. Only one status suffix is added, chosen in the order Null, Skipped,
                // BinDump, Collection, so a null item that also has a dump shows only the null
                // suffix. The BinDump suffix includes its byte count, and the Collection suffix
                // includes its child count.
                if (!string.IsNullOrEmpty(ItemName))
                    txt = ItemName + jjkxj.mudtt(17);
                else
                    txt = TypeName + jjkxj.mudtt(20);

                if (Null)
                    txt += jjkxj.mudtt(23);
                else
                    if (Skipped)
                        txt += jjkxj.mudtt(108);
                    else
                        if (BinDump != null)
                            txt += jjkxj.mudtt(72) + BinDump.Length.ToString() + jjkxj.mudtt(91);
                        else
                            if (Collection)
                                txt += jjkxj.mudtt(85) + Childs.Length.ToString() + jjkxj.mudtt(164);
                return txt;

            }
        }
        #endregion

        #region MyRegion

        [NonSerialized]
        public int Id;
        [NonSerialized]
        private static string LogFilePath = jjkxj.mudtt(55);
        /// <summary>
        /// This counter is shared by all instances and is advanced atomically in the constructor,
        /// so concurrent constructions still get distinct ids.
        /// </summary>
        private static int instanceCounter = 0;

        [Flags()]
        public enum ItemKinds
        {
            Primary = 1, Secondary = 2
        };
        #endregion

        #region SUBROUTINE

        private static void WriteLog(string text)
        {
            StreamWriter wrFile;
            // The write is retried for up to about one second of Environment.TickCount, and every
            // exception is swallowed, such as when the file is locked. new StreamWriter(path)
            // overwrites the file, so each successful call leaves only its one line. If no attempt
            // succeeds in time, the text is dropped without notice.
            int t1 = System.Environment.TickCount;
            bool success = false;
            while (!success && System.Environment.TickCount <= t1 + 1000)
            {
                try
                {
                    wrFile = new StreamWriter(LogFilePath);
                    wrFile.WriteLine(text);
                    wrFile.Dispose();
                    success = true;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        private void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Defaults to Secondary alone; Primary has to be set explicitly.
        /// </summary>
        public ItemKinds Mode = ItemKinds.Secondary;
        public SerializationHelpers() : this(0) { }
        public SerializationHelpers(int id)
        {
            // An id of 0 asks for an automatic one: the first automatic instance gets 1, the next
            // gets 2, and so on. A non-zero id is used as given, so it may repeat one already
            // handed out.
            if (id == 0)
            {
                this.Id = System.Threading.Interlocked.Increment(ref instanceCounter);
            }
            else
            {
                this.Id = id;
            }
        }
        private static bool HasColumnWidth(object item, int width)
        {
            // TypeDescriptor attributes are looked up per instance, so an attribute added below
            // for item applies to that object.
            ColumnWidthAttribute header = TypeDescriptor.GetAttributes(item)[typeof(ColumnWidthAttribute)] as ColumnWidthAttribute;
            // Returns true only when item already carries the same width. Otherwise it attaches a
            // new attribute and returns false. For example, a first call with 120 returns false, a
            // second call with 120 returns true, and a call with 80 returns false and replaces the
            // width for later lookups.
            if (header != null && header.Width == width)
            {
                return true;
            }
            else
            {
                System.Attribute[] headers = new System.Attribute[] { new ColumnWidthAttribute(width) };
                TypeDescriptor.AddAttributes(item, headers);
                return false;
            }
        }
        #endregion
    }
    /// <summary>
    /// Class translates XAML serialized colors to and from engine color RenderingDefinitions.
    /// </summary>
    internal class ColorRDConverter : TypeConverter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ColorRDConverter()
        {
        }
        #region overrides
        /// <summary>
        /// Checks whether a source type is valid to convert from
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            // Strings and byte arrays are the only extra sources accepted here. ConvertFrom also
            // passes a ColorRD straight through, but that source is not reported by this method.
            if (sourceType == typeof(string) || sourceType == typeof(byte[]))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// Checks whether a target type is valid to convert to
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(byte[]))
            {
                return true;
            }
            // An InstanceDescriptor lets code generators write a color as a call to a ColorRD
            // factory method with four integer arguments.
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// Converts from source types to a type of ColorRD
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is byte[])
            {
                byte[] data = value as byte[];
                // Byte arrays of length 1, 3 or 4 map to the matching FromArgb overload. Any other
                // length, including an empty array, yields ColorRD.Empty instead of an error.
                switch (data.Length)
                {
                    case 1:
                        return ColorRD.FromArgb(data[0]);
                    case 3:
                        return ColorRD.FromArgb(data[0], data[1], data[2]);
                    case 4:
                        return ColorRD.FromArgb(data[0], data[1], data[2], data[3]);
                    default:
                        return ColorRD.Empty;
                }
            }
            else
            {
                if (value is ColorRD)
                {
                    return (ColorRD)value;
                }
                // A culture of null falls back to the current culture, as in ParseColor. A
                // non-string value other than a byte array or ColorRD fails at this point.
                string str1 = value as string;
                System.ComponentModel.TypeConverter converter1 = System.ComponentModel.TypeDescriptor.GetConverter(typeof(int));
                char ListSeparator = (culture ?? System.Globalization.CultureInfo.CurrentCulture).TextInfo.ListSeparator[0];
                // Without a separator, the whole string is parsed as one integer and passed to the
                // ColorRD constructor. With a separator, such as the comma used in en-US,
                // "255,0,128,0" splits into four parts and becomes FromArgb(255, 0, 128, 0).
                // Cultures whose separator is ';' need "255;0;128;0" instead.
                if (str1.IndexOf(ListSeparator) == -1)
                {
                    return new ColorRD((int)converter1.ConvertFromString(str1));
                }
                string[] args = str1.Split(ListSeparator);
                int[] arr = new int[args.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    // Every part must parse as an integer, otherwise the int converter throws
                    // before the number of parts is checked.
                    arr[i] = (int)converter1.ConvertFromString(args[i]);
                }
                switch (args.Length)
                {
                    case 1:
                        return ColorRD.FromArgb(arr[0]); // 1 values
                    case 3:
                        return ColorRD.FromArgb(arr[0], arr[1], arr[2]); // 3 values
                    case 4:
                        return ColorRD.FromArgb(arr[0], arr[1], arr[2], arr[3]); // 4 values
                    default:
                        // Two parts, or more than four, fall through to the base converter, which
                        // rejects the value. ParseColor returns ColorRD.Empty for the same input.
                        return base.ConvertFrom(context, culture, value);
                }
            }
        }
        /// <summary>
        /// Converts from ColorRD to a destination type.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The color stays Empty when value has a type that none of the branches below handle,
            // so such input converts as an empty color.
            ColorRD colorRD = ColorRD.Empty;
            if (value is string)
            {
                colorRD = ParseColor(value as string, culture);
            }
            else
            {
                if (value is byte[])
                {
                    byte[] arrBytes = value as byte[];
                    switch (arrBytes.Length)
                    {
                        // A 3-byte array is read as RGB with alpha fixed at 255. A 4-byte array is
                        // read in A, R, G, B order, which matches what the byte[] output below
                        // emits.
                        case 3:
                            colorRD = new ColorRD(255, arrBytes[0], arrBytes[1], arrBytes[2]);
                            break;
                        case 4:
                            colorRD = new ColorRD(arrBytes[0], arrBytes[1], arrBytes[2], arrBytes[3]);
                            break;
                        default:
                            colorRD = ColorRD.Empty;
                            break;
                    }
                }
                else
                {
                    if (value is ColorRD)
                    {
                        colorRD = (ColorRD)value;
                    }
                }
            }
            if (destinationType == typeof(byte[]))
            {
                // Emits four bytes in A, R, G, B order, which ConvertFrom reads back through its
                // length-4 case.
                return new byte[] { colorRD.A, colorRD.R, colorRD.G, colorRD.B };
            }
            if (destinationType == typeof(ColorRD))
            {
                return colorRD;
            }
            else if (destinationType == typeof(string))
            {
                return colorRD.ToString();
            }
            else
                if (destinationType == typeof(InstanceDescriptor))
                {

                    System.Reflection.MemberInfo mi = null;
                    object[] colorArr = null;

                    // The factory method is looked up by name with four int parameters, and the
                    // channels are passed in A, R, G, B order to match it.
                    mi = typeof(ColorRD).GetMethod(jjkxj.mudtt(136), new Type[] { typeof(int), typeof(int), typeof(int), typeof(int) });
                    colorArr = new object[] { colorRD.A, colorRD.R, colorRD.G, colorRD.B };


                    return new InstanceDescriptor(mi, colorArr);
                }
            // Destination types not handled above are passed on to the base converter.
            return base.ConvertTo(context, culture, value, destinationType);
        }
        #endregion

        /// <summary>
        /// Converts from a string to engine color
        /// </summary>
        /// <param name="text"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        private ColorRD ParseColor(string text, System.Globalization.CultureInfo culture)
        {
            // Culture setup
            if (culture == null)
            {
                culture = System.Globalization.CultureInfo.CurrentCulture;
            }
            System.ComponentModel.TypeConverter converter1 = System.ComponentModel.TypeDescriptor.GetConverter(typeof(int));
            // Only the first character of the list separator is used, so a multi-character
            // separator splits on its first character alone.
            char ListSeparator = culture.TextInfo.ListSeparator[0];
            // Single value
            if (text.IndexOf(ListSeparator) == -1)
            {
                return new ColorRD((int)converter1.ConvertFromString(text));
            }
            string[] args = text.Split(ListSeparator);
            int[] arr = new int[args.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = (int)converter1.ConvertFromString(args[i]);
            }
            switch (args.Length)
            {
                case 1:
                    return ColorRD.FromArgb(arr[0]); // 1 values
                case 3:
                    return ColorRD.FromArgb(arr[0], arr[1], arr[2]); // 3 values
                case 4:
                    return ColorRD.FromArgb(arr[0], arr[1], arr[2], arr[3]); // 4 values
                default:
                    // Unlike ConvertFrom, an unsupported number of parts here returns an empty
                    // color instead of throwing.
                    return ColorRD.Empty;
            }
        }

        private object DeserializeObject(System.ComponentModel.ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            System.Runtime.Serialization.DataContractSerializer c1 = new DataContractSerializer(value.GetType());
            System.IO.MemoryStream ms = new MemoryStream(value as byte[]);
            object o1 = c1.ReadObject(ms);
            ms.Dispose();
            return o1;
        }

        private byte[] SerializeObject(System.ComponentModel.ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            // The serializer is built for the runtime type of value. The stream is rewound before
            // reading; otherwise Read would start at the end and copy nothing.
            System.Runtime.Serialization.DataContractSerializer c1 = new DataContractSerializer(value.GetType());
            System.IO.MemoryStream ms = new MemoryStream();
            c1.WriteObject(ms, value);
            ms.Position = 0;
            byte[] arrCont = new byte[ms.Length];
            ms.Read(arrCont, 0, (int)ms.Length);
            ms.Dispose();
            return arrCont;
        }

    }
}
