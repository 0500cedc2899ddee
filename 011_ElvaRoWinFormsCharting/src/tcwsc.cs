/*
 * Turns an object graph into a tree of ItemDataSet nodes and back. dxpuk stores a serializable
 * object whole as a BinaryFormatter dump and otherwise walks its fields or properties, as chosen
 * by the waqjs flags, recursively. Every object it visits is marked with a tcwsb attribute
 * carrying this instance's id waqjp, so cycles end. The tree is itself serializable, so syidk and
 * syidl move it through a stream. dxpun and dxpuo rebuild objects by creating instances and
 * assigning restored children by name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;

    internal class tcwsc : IDisposable {

        [NonSerialized]
        internal static tcwsc waqjq= new tcwsc();

        /// <summary>
        /// One tree node. dxpuo reads it in this order: Skipped first, then BinDump, then TypeName
        /// with Collection and Childs. ItemType records whether the node came from a field or a
        /// property, so restoration uses the matching setter.
        /// </summary>
        [Serializable]
        internal class ItemDataSet {
            public ivbtz ItemType;
            public String TypeName = "";
            public String ItemName = "";

            public byte[] BinDump;
            public bool Null;
            public bool Skipped;

            public bool Collection;
            public ItemDataSet[] Childs;


            /// <summary>
            /// Builds a diagnostic label from ItemName, or from TypeName when there is no name. It
            /// adds one suffix, chosen in the order Null, Skipped, BinDump size, child count.
            /// </summary>
            public override string ToString() {
                string text = "";
                if (!string.IsNullOrEmpty(this.ItemName)) {
                    text = this.ItemName + tcxcn.pwimw(11695);
                }
                else {
                    text = this.TypeName + tcxcn.pwimw(4239);
                }

                if (this.Null) {
                    text = text + tcxcn.pwimw(4996);
                }
                else if (this.Skipped) {
                    text = text + tcxcn.pwimw(5113);
                }
                else if (this.BinDump != null) {
                    text = text + (tcxcn.pwimw(5080) + this.BinDump.Length.ToString() + tcxcn.pwimw(5072));
                }
                else if (this.Collection) {
                    text = text + (tcxcn.pwimw(5069) + this.Childs.Length.ToString() + tcxcn.pwimw(5171));
                }
                return text;
            }

            /// <summary>
            /// Serialisiert das Objekt in den Stream.
            /// </summary>
            /// <param name="stream">Ziel-Stream.</param>
            public void syidk(Stream stream) {
                //Und serialisieren
                var formatter = new BinaryFormatter();
                // The whole tree, children included, is written because ItemDataSet is marked
                // Serializable.
                formatter.Serialize(stream, this);                
            }

            /// <summary>
            /// Deserialisiert den Stream.
            /// </summary>
            /// <param name="stream">Quell-Stream.</param>
            /// <returns>Deserialisiertes Objekt.</returns>
            public static ItemDataSet syidl(Stream stream) {
                var formatter = new BinaryFormatter();
                // The as cast returns null when the stream holds something other than an
                // ItemDataSet, and dxpun turns that null into a null result.
                return formatter.Deserialize(stream) as ItemDataSet;
            }       
        }

        [Flags()]
        public enum ivbtz {
            epdbt= 1,//Properties
            epdbu= 2,//Fields
        }

        /// <summary>
        /// Traversal id stamped on visited objects; two instances with the same id see each other's
        /// marks.
        /// </summary>
        [NonSerialized]
        public int waqjp = 0;
        [NonSerialized]
        private static string logFilePath = tcxcn.pwimw(4128);
        static int instanceCount = 0;
        public tcwsc() : this(0) { }
        /// <summary>
        /// Fields only by default; the type converters switch this to properties.
        /// </summary>
        public ivbtz waqjs = ivbtz.epdbu;

        /// <summary>
        /// An id of 0 takes the next value from the shared counter through Interlocked, so each
        /// such call gets a new counter value. Any other id is used as given.
        /// </summary>
        public tcwsc(int id) {
            if (id == 0) waqjp = Interlocked.Increment(ref instanceCount);
            else waqjp = id;
        }


        /// <summary>
        /// Retries for about one second of Environment.TickCount and swallows every exception. Each
        /// successful write replaces the file's contents with text, because StreamWriter(path)
        /// overwrites.
        /// </summary>
        static void WriteLog(string text) {
            int tickCount = Environment.TickCount;
            bool writeFinnished = false;
            while (!writeFinnished && Environment.TickCount <= tickCount + 1000) {
                try {
                    StreamWriter sw = new StreamWriter(logFilePath);
                    sw.WriteLine(text);
                    sw.Dispose();
                    writeFinnished = true;
                }
                catch {
                }
            }
        }



        /// <summary>
        /// TypeDescriptor.GetAttributes also sees attributes added to this instance by
        /// AddAttributes, so a second visit with the same id finds the matching tcwsb and returns
        /// true. A mark with another id does not count: the object is marked again and traversed
        /// anew.
        /// </summary>
        static bool CheckAndMarkVisited(object item, int id) {
            tcwsb marker= TypeDescriptor.GetAttributes(item)[typeof(tcwsb)] as tcwsb;
            if (marker != null && marker.dhwhj == id) return true;
            Attribute[] attributes = new Attribute[] { new tcwsb(id) };
            TypeDescriptor.AddAttributes(item, attributes);
            return false;
        }

        /// <summary>
        /// A null item becomes a Null node with an empty TypeName. The object is marked before the
        /// serializable check, so even an object stored as a dump is skipped if it is met again.
        /// </summary>
        public ItemDataSet dxpuk(object item) {
            var result = new ItemDataSet();
            
            if (item == null) {
                result.Null = true;
                return result;
            }

            Type type = item.GetType();
            result.TypeName = type.FullName;

            result.Skipped = CheckAndMarkVisited(item, waqjp);
            if (result.Skipped) return result;

            // A type marked Serializable can still fail when one of its members is not.
            // TrySerialize then returns false and the object falls back to member-by-member
            // collection.
            bool serializationDone = type.IsSerializable;
            if (serializationDone) {
                Exception serEx = null;
                serializationDone = TrySerialize(item, out result.BinDump, out serEx);
                if (serializationDone) result.Null = result.BinDump == null;
                result.Collection = false;
            }

            if (!serializationDone) {
                CollectFields(item, result);
                CollectProperties(item, result);
            }

            return result;
        }

        private void CollectFields(object item, ItemDataSet target) {
            // Fields are read whatever their access level, static ones included, so static state
            // is copied into every instance's tree.
            if (!waqjs.HasFlag(ivbtz.epdbu)) return;
            FieldInfo[] fields = item.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            target.Collection = true;
            target.Childs = new ItemDataSet[fields.Length];

            int count = 0;
            foreach (var f in fields) {
                ItemDataSet child = new ItemDataSet();
                try {
                    child.ItemType = ivbtz.epdbu;
                    child.ItemName = f.Name;
                    bool handled = false;
                    // NonSerialized fields are recorded as Skipped without reading their value.
                    if (f.Attributes.HasFlag(FieldAttributes.NotSerialized)) {
                        handled = true;  child.Skipped = true;
                    }
                    else if (!handled) {
                        // dxpuk returns a fresh node, so the field's name and kind are set again
                        // after the call.
                        child = dxpuk(f.GetValue(item));
                        child.ItemType = ivbtz.epdbu; child.ItemName = f.Name;
                        child.Skipped = false; handled = true;
                    }
                }
                catch (Exception) {
                    // A field whose read or recursion throws keeps its declared type name and is
                    // marked Skipped, so one failing member does not stop the rest.
                    child.TypeName = f.FieldType.FullName;
                    child.Skipped = true;
                }
                target.Childs[count++] = child;
            }

            Array.Resize(ref target.Childs, count);
        }

        private void CollectProperties(object item, ItemDataSet target) {
            if (!waqjs.HasFlag(ivbtz.epdbt)) return;
            // Public properties only. An indexed property throws from GetValue without index
            // arguments and becomes a Skipped child, as does any getter that throws.
            PropertyInfo[] properties = item.GetType().GetProperties();
            target.Collection = true;
            target.Childs = new ItemDataSet[properties.Length];

            int count = 0;
            foreach (var f in properties) {
                ItemDataSet child = new ItemDataSet();
                child.ItemType = ivbtz.epdbt;

                try {
                    child.ItemName = f.Name;
                    child = dxpuk(f.GetValue(item, null));
                    child.ItemType = ivbtz.epdbt; child.ItemName = f.Name;
                    child.Skipped = false;
                }
                catch (Exception) {
                    child.TypeName = f.PropertyType.FullName;
                    child.Skipped = true;
                }
                target.Childs[count++] = child;
            }
        }

        /// <summary>
        /// Deserialisiert ein durch "dxpuk" generiertes Objekt.
        /// </summary>
        /// <returns>Deserialisiertes Objekt.</returns>
        public static object dxpun(object dataSet) {

            // Any object is accepted, and anything that is not an ItemDataSet yields null. A new
            // tcwsc is created, so the caller's waqjs has no effect.
            var result = new tcwsc().dxpuo(dataSet as ItemDataSet);
            return result;
        }

        public object dxpuo(ItemDataSet dataSet) {
            // Null or Skipped nodes become null. A Null node from dxpuk has an empty TypeName and
            // no dump, so it also ends at null.
            if (dataSet == null || dataSet.Skipped) return null;

            try {
                if (dataSet.BinDump != null) {
                    //Binär deserialisieren
                    var formatter = new BinaryFormatter();
                    var m = new MemoryStream(dataSet.BinDump);
                    var value = formatter.Deserialize(m);
                    m.Dispose();
                    return value;
                }
                else if (dataSet.TypeName != "") {
                    // The lookup ignores case and does not throw. FullName is not
                    // assembly-qualified, so Type.GetType searches only the calling assembly and
                    // mscorlib, and a type it cannot find gives null.
                    var type = Type.GetType(dataSet.TypeName, false, true);
                    if (type == null) return null;

                    object instance = null;
                    try {
                        // Needs a public parameterless constructor or a value type; otherwise the
                        // node yields null.
                        instance = Activator.CreateInstance(type);
                    }
                    catch (Exception) {
                        return null;
                    }

                    if (dataSet.Collection) {
                        // Each child is restored on its own. A child that throws is left at the
                        // instance's default value, and the rest continue.
                        foreach (var x in dataSet.Childs) {
                            try {
                                if (x.ItemType == ivbtz.epdbt) RestoreProperty(instance, type, x);
                                else if (x.ItemType == ivbtz.epdbu) RestoreField(instance, type, x);
                            }
                            catch (Exception) {
                            }
                        }
                    }

                    return instance;
                }
            }
            catch (Exception) { }

            return null;
        }

        private void RestoreField(object target, Type type, ItemDataSet data) {
            if (data.ItemType != ivbtz.epdbu) return;
            // GetField without binding flags finds public fields only; for any other name the
            // field keeps its default.
            var field = type.GetField(data.ItemName);
            if (field != null) {
                var value = dxpuo(data);
                field.SetValue(target, value);
            }
        }

        private void RestoreProperty(object target, Type type, ItemDataSet data) {
            if (data.ItemType != ivbtz.epdbt) return;
            var property = type.GetProperty(data.ItemName);
            if (property != null) {
                // Read-only properties are skipped. A restored value of the wrong type makes
                // SetValue throw, and dxpuo's per-child catch absorbs it.
                if (property.CanWrite) {
                    var value = dxpuo(data);
                    property.SetValue(target, value, null);
                }
            }
        }

        /// <summary>
        /// Reports failure through the return value and error instead of throwing; on success data
        /// is the complete BinaryFormatter output.
        /// </summary>
        private static bool TrySerialize(object item, out byte[] data, out Exception error) {
            try {
                BinaryFormatter formatter = new BinaryFormatter();
                MemoryStream m = new MemoryStream();
                //Binär serialisieren
                formatter.Serialize(m, item);
                data = m.ToArray();
                m.Dispose();
            }
            catch (Exception ex) {
                error = ex;  data = null;
                return false;
            }
            error = null;
            return true;
        }

        #region IDisposable Members
        public void Dispose() {
            Dispose(true);
        }
        /// <summary>
        /// Holds no resources, and the empty body makes Dispose a no-op.
        /// </summary>
        private void Dispose(bool disposing) {
        }


        #endregion
    }
