// TreeBinarySerializer (with its ProcessedAttribute); GeneralTypeConverter beside this file is its caller.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElvaRo.WinForms.Charting.TypeConverters
{
    internal class ProcessedAttribute : Attribute
    {
        public Int32 ProcessKey = 0;
        public Int32 UseCount = 1;
        public ProcessedAttribute(int ProcessKeyParam) { this.ProcessKey = ProcessKeyParam; }
    }

    [Serializable]
    internal class TreeBinarySerializer : IDisposable
    {
        [NonSerialized]
        public int ProcessKey;
        [NonSerialized]
        internal static TreeBinarySerializer Instance = new TreeBinarySerializer();
        [Serializable]
        public class ItemDataSet
        {
            public string TypeName = "";
            public string ItemName = "";
            public SerializedThings ItemType;
            public byte[] BinDump = null;
            public bool Null = false;
            public bool Skipped = false;
            public bool Collection = false;
            public ItemDataSet[] Childs = null;

            public override string ToString()
            {
                var name = "";
                if (!String.IsNullOrEmpty(ItemName))
                {
                    name = ItemName + ": ";
                }
                else
                {
                    name = TypeName + "; ";
                }
                if (this.Null)
                    name += "NULL";
                else if (this.Skipped)
                    name += "Skipped";
                else if (this.BinDump != null)
                    name += ("Bin: " + BinDump.Length + " bytes");
                else if (this.Collection)
                    name += ("Collection of " + Childs.Length + " items");
                return name;
            }
            public void WriteTo(Stream stream)
            {
                var bf = new BinaryFormatter();
                bf.Serialize(stream, this);
            }
            public static ItemDataSet ReadFrom(Stream stream)
            {
                var bf = new BinaryFormatter();
                var ret = bf.Deserialize(stream);
                return ret as ItemDataSet;
            }
        }

        [Flags]
        public enum SerializedThings
        {
            Properties = 1,
            Fields = 2,
            All = Properties | Fields
        }
        public SerializedThings SerializationSelection = SerializedThings.Fields;

        static Int32 m_iProcessKey = 0;
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
        }

        public TreeBinarySerializer() : this(0)
        {
        }

        public TreeBinarySerializer(Int32 ProcessKey)
        {
            if (ProcessKey == 0)
            {
                this.ProcessKey = System.Threading.Interlocked.Increment(ref m_iProcessKey);
            }
            else
            {
                this.ProcessKey = ProcessKey;
            }
        }

        private static bool CheckProcessed(object item, Int32 ProcessKey)
        {
            var ProcAttr = System.ComponentModel.TypeDescriptor.GetAttributes(item)[typeof(ProcessedAttribute)] as ProcessedAttribute;

            if (ProcAttr != null)
            {
                if (ProcAttr.ProcessKey == ProcessKey) return true;
            }
            var procatts = new Attribute[] { new ProcessedAttribute(ProcessKey) };
            System.ComponentModel.TypeDescriptor.AddAttributes(item, procatts);
            return false;
        }

        public ItemDataSet Serialize(object item)
        {
            var ds = new ItemDataSet();

            if (item == null)
            {
                ds.Null = true;
                return ds;
            }

            var itemtype = item.GetType();

            ds.TypeName = itemtype.FullName;

            ds.Skipped = CheckProcessed(item, ProcessKey);
            if (ds.Skipped)
            {
                return ds;
            }

            bool serializeAsBinary = itemtype.IsSerializable;
            if (serializeAsBinary)
            {
                Exception e;
                serializeAsBinary = GetItemDump(item, ref ds.BinDump, out e);
                if (serializeAsBinary)
                {
                    ds.Null = (ds.BinDump == null);
                }
                ds.Collection = false;
            }
            if (!serializeAsBinary)
            {
                SerializeFields(item, ds);
                SerializeProperties(item, ds);
            }
            return ds;
        }
        private void SerializeFields(object item, ItemDataSet ds)
        {
            if (!this.SerializationSelection.HasFlag(SerializedThings.Fields))
                return;
            System.Reflection.FieldInfo[] fis = item.GetType().GetFields(
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Static |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic);

            ds.Collection = true;
            ds.Childs = new ItemDataSet[fis.Length];
            int i = 0;

            foreach (var fi in fis)
            {
                ItemDataSet child = new ItemDataSet();
                try
                {
                    child.ItemType = SerializedThings.Fields;
                    child.ItemName = fi.Name;

                    bool serialize = false;


                    if (fi.Attributes.HasFlag(System.Reflection.FieldAttributes.NotSerialized))
                    {
                        serialize = true;
                        child.Skipped = true;
                    }

                    if (!serialize)
                    {
                        child = this.Serialize(fi.GetValue(item));
                        child.ItemType = SerializedThings.Fields;
                        child.ItemName = fi.Name;
                        child.Skipped = false;
                        serialize = true;
                    }

                }
                catch (Exception)
                {
                    child.TypeName = fi.FieldType.FullName;
                    child.Skipped = true;
                }
                ds.Childs[i++] = child;
            }
            Array.Resize<ItemDataSet>(ref ds.Childs, i);
        }

        private void SerializeProperties(object item, ItemDataSet ds)
        {
            if (!this.SerializationSelection.HasFlag(SerializedThings.Properties))
                return;
            System.Reflection.PropertyInfo[] fis = item.GetType().GetProperties();

            ds.Collection = true;
            ds.Childs = new ItemDataSet[fis.Length];
            int i = 0;

            foreach (var fi in fis)
            {
                ItemDataSet child = new ItemDataSet();
                child.ItemType = SerializedThings.Properties;
                try
                {
                    child.ItemName = fi.Name;

                    child = this.Serialize(fi.GetValue(item, null));
                    child.ItemType = SerializedThings.Properties;
                    child.ItemName = fi.Name;
                    child.Skipped = false;

                }
                catch (Exception)
                {
                    child.TypeName = fi.PropertyType.FullName;
                    child.Skipped = true;
                }
                ds.Childs[i++] = child;
            }
        }

        public static object Deserialize(object itemdataset)
        {
            TreeBinarySerializer DeSer = new TreeBinarySerializer();
            return DeSer.DeSerialize(itemdataset as ItemDataSet);
        }

        public object DeSerialize(ItemDataSet root)
        {
            if (root == null) return null;
            if (root.Skipped) return null;
            try
            {
                if (root.BinDump != null)
                {
                    var bf = new BinaryFormatter();
                    var str = new System.IO.MemoryStream(root.BinDump);
                    var res = bf.Deserialize(str);
                    str.Dispose();
                    return res;
                }
                else if (root.TypeName != "")
                {
                    var type = Type.GetType(root.TypeName, false, true);
                    if (type == null)
                        return null;

                    object item = null;
                    try
                    {
                        item = Activator.CreateInstance(type);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    if (root.Collection)
                    {
                        foreach (var child in root.Childs)
                        {
                            try
                            {
                                if (child.ItemType == SerializedThings.Properties)
                                {
                                    DeSerializeProperty(item, type, child);
                                }
                                else if (child.ItemType == SerializedThings.Fields)
                                {
                                    DeSerializeField(item, type, child);
                                }
                            }
                            catch (Exception)
                            { }
                        }
                    }
                    return item;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        private void DeSerializeField(object item, Type type, TreeBinarySerializer.ItemDataSet child)
        {

            if (child.ItemType != SerializedThings.Fields) return;
            var prop = type.GetField(child.ItemName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Static |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic);
            if (prop != null)
            {
                var value = DeSerialize(child);
                prop.SetValue(item, value);
            }
        }
        private void DeSerializeProperty(object item, Type type, TreeBinarySerializer.ItemDataSet child)
        {
            if (child.ItemType != SerializedThings.Properties) return;
            var prop = type.GetProperty(child.ItemName);
            if (prop != null && prop.CanWrite)
            {
                var value = DeSerialize(child);
                prop.SetValue(item, value, null);
            }
        }

        private static bool GetItemDump(object item, ref byte[] dump, out Exception exception)
        {
            try
            {
                var formatter = new BinaryFormatter();
                var str = new System.IO.MemoryStream();
                formatter.Serialize(str, item);
                dump = str.ToArray();
                str.Dispose();
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
            exception = null;
            return true;
        }
    }
}
