/*
 * TypeConverter for ColorRD, used by designers and property grids. It reads colors from byte
 * arrays of 1, 3 or 4 bytes, from a ColorRD, or from strings of 1, 3 or 4 integers separated by
 * the culture's list separator. It writes them as 4 bytes in A, R, G, B order, as text, or as an
 * InstanceDescriptor for generated code. ConvertTo first normalizes any supported input into a
 * ColorRD and then chooses the output by destination type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using ElvaRo.RenderingDefinitions;

    internal class tcwsd: TypeConverter {
        public tcwsd() { }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string)) {
                return true;
            }            
            if (sourceType == typeof(byte[])) {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// InstanceDescriptor support lets a designer emit code that recreates the color through a
        /// four-int factory method.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if (destinationType == typeof(string)) {
                return true;
            }
            if (destinationType == typeof(byte[])) {
                return true;
            }
            if (destinationType == typeof(InstanceDescriptor)) {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }


        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            
            // Byte arrays are read by length. One byte goes to FromArgb as a single value, and 3
            // bytes go in order to the three-argument FromArgb. Four bytes are read in the A, R,
            // G, B order that ConvertTo writes. Any other length gives ColorRD.Empty.
            if (value is byte[]) {
                byte[] bytes = value as byte[];
                switch (bytes.Length) {
                    case 1:
                        return ColorRD.FromArgb(bytes[0]);
                    case 3:
                        return ColorRD.FromArgb(bytes[0], bytes[1], bytes[2]);
                    case 4:
                        return ColorRD.FromArgb(bytes[0], bytes[1], bytes[2], bytes[3]);
                }
                return ColorRD.Empty;
            }
            
            if (value is ColorRD) {
                return value;
            }

            // The separator is the first character of the culture's list separator, ',' for en-US,
            // so "255,0,128" becomes three parts and FromArgb(255, 0, 128). Text with no separator
            // is parsed as one int and passed to the ColorRD constructor.
            string text = value as string;
            if (culture == null) {
                culture = CultureInfo.CurrentCulture;
            }
            TypeConverter intConverter = TypeDescriptor.GetConverter(typeof(int));
            char separator = culture.TextInfo.ListSeparator[0];
            if (text.IndexOf(separator) == -1) {
                return new ColorRD((int)intConverter.ConvertFromString(text));
            }

            string[] parts = text.Split(new char[] { separator });
            int[] values = new int[ parts.Length ];
            for (int i = 0; i < values.Length; i++) {
                values[ i ] = (int)intConverter.ConvertFromString(parts[ i ]);
            }

            switch (parts.Length) {
                case 1:
                    return ColorRD.FromArgb(values[ 0 ]);
                case 3:
                    return ColorRD.FromArgb(values[ 0 ], values[ 1 ], values[ 2 ]);
                case 4:
                    return ColorRD.FromArgb(values[ 0 ], values[ 1 ], values[ 2 ], values[ 3 ]);
                // Two parts, or more than four, go to the base converter, which throws
                // NotSupportedException for strings.
                default:
                    return base.ConvertFrom(context, culture, value);
            }
        }


        /// <summary>
        /// Value types the converter does not support leave color as Empty instead of failing, so
        /// the output then describes Empty.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            ColorRD color = ColorRD.Empty;
            
            if (value is string) {
                color = ParseColor(value as string, culture);
            }            
            else if (value is byte[]) {
                // Unlike ConvertFrom, a 3-byte array gets alpha 0xff explicitly and a 1-byte array
                // becomes Empty.
                byte[] bytes = value as byte[];
                switch (bytes.Length) {
                    case 3:
                        color = new ColorRD(0xff, bytes[ 0 ], bytes[ 1 ], bytes[ 2 ]);
                        break;
                    case 4:
                        color = new ColorRD(bytes[ 0 ], bytes[ 1 ], bytes[ 2 ], bytes[ 3 ]);
                        break;
                    default:
                        color = ColorRD.Empty;
                        break;
                }
            }            
            else if (value is ColorRD) {
                color = ( ColorRD )value;
            }

            //Exit routine:

            if (destinationType == typeof(byte[])) {
                // Always 4 bytes in A, R, G, B order, which ConvertFrom reads back through its
                // 4-byte case.
                return new byte[] { color.A, color.R, color.G, color.B };
            }
            if (destinationType == typeof(ColorRD)) {
                return color;
            }
            if (destinationType == typeof(string)) {
                return color.ToString();
            }
            if (destinationType == typeof(InstanceDescriptor)) {
                MemberInfo member = null;
                object[] arguments = null;
                // The factory method is looked up by a name from tcxcn.pwimw and must take four
                // ints; the color's A, R, G and B are its arguments.
                member = typeof(ColorRD).GetMethod(tcxcn.pwimw(5154), new Type[] { typeof(int), typeof(int), typeof(int), typeof(int) });
                arguments = new object[] { color.A, color.R, color.G, color.B };

                return new InstanceDescriptor(member, arguments);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Parses the same way as the string path of ConvertFrom, except that an unsupported part
        /// count returns Empty instead of throwing.
        /// </summary>
        private ColorRD ParseColor(string text, CultureInfo culture) {
            if (culture == null) {
                culture = CultureInfo.CurrentCulture;
            }
            TypeConverter intConverter = TypeDescriptor.GetConverter(typeof(int));
            char separator = culture.TextInfo.ListSeparator[0];
            if (text.IndexOf(separator) == -1) {
                return new ColorRD((int)intConverter.ConvertFromString(text));
            }

            string[] parts = text.Split(new char[] { separator });
            int[] values = new int[ parts.Length ];
            for (int i = 0; i < values.Length; i++) {
                values[ i ] = (int)intConverter.ConvertFromString(parts[ i ]);
            }

            switch (parts.Length) {
                case 1:
                    return ColorRD.FromArgb(values[ 0 ]);
                case 3:
                    return ColorRD.FromArgb(values[ 0 ], values[ 1 ], values[ 2 ]);
                case 4:
                    return ColorRD.FromArgb(values[ 0 ], values[ 1 ], values[ 2 ], values[ 3 ]);
            }

            return ColorRD.Empty;
        }

        /// <summary>
        /// Rebuilds an object from a tcwsc tree the same way GeneralTypeConverterEngine does;
        /// destinationType is not consulted.
        /// </summary>
        private object DeserializeObject(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            var serializer = new tcwsc();
            serializer.waqjs = tcwsc.ivbtz.epdbt;
            var m = new MemoryStream(value as byte[]);
            var result= tcwsc.dxpun(tcwsc.ItemDataSet.syidl(m));
            m.Dispose();
            serializer.Dispose();
            return result;
        }
        /// <summary>
        /// Writes value's public properties as a tcwsc tree through BinaryFormatter and copies the
        /// stream into a byte array.
        /// </summary>
        private byte[] SerializeObject(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            var serializer = new tcwsc { waqjs = tcwsc.ivbtz.epdbt };
            var dataSet = serializer.dxpuk(value);
            MemoryStream m = new MemoryStream();
            dataSet.syidk(m);
            m.Position = 0;
            byte[] result = new byte[ m.Length ];
            m.Read(result, 0, ( int )m.Length);
            m.Dispose();
            serializer.Dispose();
            return result;
        }
    }
