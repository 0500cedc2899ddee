/*
 * Serves as a TypeConverter that lists an object's properties in name order for property grids and
 * converts any object to and from a byte array. To bytes, SerializeObject has tcwsc walk the
 * object's public properties into an ItemDataSet tree, which is then written with BinaryFormatter.
 * From bytes, DeserializeObject reads that tree back and lets tcwsc.dxpun rebuild an instance.
 * Each direction creates its own tcwsc, so calls share no state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Design;
using System.Reflection;
using System.Diagnostics;
using System.Drawing.Drawing2D;

namespace ElvaRo.RenderingDefinitions {
    [Serializable]
    [Description("General type converter.")]    
    internal class GeneralTypeConverterEngine : TypeConverter {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        /// <summary>
        /// Descriptors come from the runtime type of value, not the declared type, so a subclass
        /// shows its own properties. Sort with an empty name list orders them alphabetically.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort(new string[0]);
        }

        /// <summary>
        /// A null value converts to null, and a byte array is decoded as a tree written by
        /// ConvertTo. Anything else goes to the base TypeConverter, which handles
        /// InstanceDescriptor and otherwise throws NotSupportedException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            if (value == null) return null;
            if (value is byte[]) return DeserializeObject(context, culture, value, typeof(object));
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// A byte[] destination is checked before the value's type, so any value, even a byte
        /// array, is serialized.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if (destinationType == typeof(byte[])) {
                byte[] data = SerializeObject(context, culture, value, destinationType);
                // An empty result throws NotSupportedException instead of returning zero bytes.
                if (data == null || data.Length == 0) throw new NotSupportedException(tcxcn.pwimw(5284));
                return data;//Original object was serialized in binary format.
            }
            else if (value is byte[]) return DeserializeObject(context, culture, value, destinationType);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// The tree is read with ItemDataSet.syidl and rebuilt by the static tcwsc.dxpun, which
        /// makes its own tcwsc. Restoration follows each child's ItemType, so the waqjs setting
        /// here does not change the result.
        /// </summary>
        private object DeserializeObject(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            tcwsc serializer = new tcwsc();
            serializer.waqjs = tcwsc.ivbtz.epdbt;
            MemoryStream ms = new MemoryStream(value as byte[]);
            object result= tcwsc.dxpun(tcwsc.ItemDataSet.syidl(ms));
            ms.Dispose();
            serializer.Dispose();
            return result;
        }

        /// <summary>
        /// Only properties (epdbt) are walked, not fields. The tree is written to a memory stream,
        /// rewound to position 0 and copied out; the int cast requires the length to fit in an int.
        /// </summary>
        private byte[] SerializeObject(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            tcwsc serializer = new tcwsc { waqjs = tcwsc.ivbtz.epdbt };
            var dataSet = serializer.dxpuk(value);
            MemoryStream stream = new MemoryStream();
            dataSet.syidk(stream);
            stream.Position = 0;
            byte[] result = new byte[ stream.Length ];
            stream.Read(result, 0, ( int )stream.Length);
            stream.Dispose();
            serializer.Dispose();
            return result;
        }

        /// <summary>
        /// The base result is computed first and byte[] is added to it, so every source the base
        /// accepts, such as InstanceDescriptor, stays supported.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            var baseResult = base.CanConvertFrom(context, sourceType);
 
            if (sourceType == typeof(byte[])) {
                return true;
            }

            return baseResult;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            var baseResult = base.CanConvertTo(context, destinationType);
            if (destinationType == typeof(byte[])) {
                return true;
            }
            return baseResult;
        }


        /// <summary>
        /// Conditional removes calls to this method from builds that do not define
        /// DEBUG_LAUNCH_ON_CASES.
        /// </summary>
        [Conditional("DEBUG_LAUNCH_ON_CASES")]
        private void DebugBreak() {
            System.Diagnostics.Debugger.Break();
        }
    }
}
