using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElvaRo.WPF.BindableCharting.Serialization
{
    internal class ProcessedAttribute : Attribute
    {
        public Int32 ProcessKey = 0;
        public Int32 UseCount = 1;
        public ProcessedAttribute(int ProcessKeyParam) { this.ProcessKey = ProcessKeyParam; }
    }

    internal class SerializationTools
    {
        public void DumpProperties(bool Serialize, string path)
        {
            DumpProperties(this, Serialize, path);
        }
        public static bool WriteHashes = false;

        public static bool CheckSerializationVisibilityAttr = false;

        public static List<Type> SkippedTypes = new List<Type>() { typeof(System.Windows.Forms.AccessibleObject) };

        public static List<Type> StringTypes = new List<Type>() { typeof(System.String) };

        public static void DumpProperties(object obj, bool Serialize, string path)
        {
            DateTime start = DateTime.Now;
            string FileName = path;
            var ProcKey = new Random((int)DateTime.Now.ToFileTime()).Next();
            var str = DumpProperties(obj, "", 0, ProcKey);


            using (StreamWriter sw = new StreamWriter(FileName))
            {
                sw.WriteLine(str);
                sw.Flush();
            }
        }

        public static string DumpProperties(object item, string Intend, int CurDepth, int ProcessKey)
        {
            string CarRet = "\r\n";
            string ChildIntend = Intend + "\t";
            string res = "";
            System.Type type = item.GetType();
            var ProcAttr = System.ComponentModel.TypeDescriptor.GetAttributes(item)[typeof(ProcessedAttribute)] as ProcessedAttribute;


            if (ProcAttr != null)
            {
                if (ProcAttr.ProcessKey == ProcessKey)
                {
                    return "[SKIPPED, ALREADY PROCESSED, use number " + (++ProcAttr.UseCount) + "] '" + item.ToString() + "'";
                }
            }



            if (CurDepth >= 100)
            {
                return "STOPPED PROCESSING AT RECURSION LEVEL 100!!!";
            }

            var procatts = new Attribute[] { new ProcessedAttribute(ProcessKey) };
            System.ComponentModel.TypeDescriptor.AddAttributes(item, procatts);

            string ns = type.Namespace ?? "";

            if (CurDepth == 0)
            {
                res = type.Name + " propertydump: " +(WriteHashes ? "( " + item.GetHashCode().ToString() + ")" : "") ;
                res += CarRet + "  Generated " + DateTime.Now.ToString();
                res += CarRet + "==================" + CarRet + CarRet;

            }


            if (ns.Contains("LanneRen.") == false)
            {
                res += "'" + item.ToString() + "'";
                return res;
            }
            if (type.IsPrimitive)
            {
                res += "'" + item.ToString() + "'";
                return res;
            }

            System.Reflection.PropertyInfo[] props = type.GetProperties();
            string c = "";
            if (props.Length == 0)
            {
                res += "'" + item.ToString() + "' [No Properties]";
            }
            else
            {
                res += "[" + props.Length.ToString() + " properties]";
            }

            Int32 proc = 0;
             
            foreach (System.Reflection.PropertyInfo prop in props)
            {
                proc++;

                c = CarRet + Intend + "#" + proc.ToString() + ": " +
                    prop.Name + (WriteHashes ? "( " + prop.GetHashCode().ToString() + ")" : "") + ": ";
                if (prop.CanRead == false)
                {
                    c += " [UNREADABLE]";
                }
                else
                {
                    var skip = false;
                    string reason = "";
                    if (CheckSerializationVisibilityAttr)
                    {
                        var serializationAttrs =
                        prop.GetCustomAttributes(typeof(System.ComponentModel.DesignerSerializationVisibilityAttribute), true);

                        if (serializationAttrs.Length > 0)
                        {
                            skip = ((serializationAttrs[0] as System.ComponentModel.DesignerSerializationVisibilityAttribute).Visibility == System.ComponentModel.DesignerSerializationVisibility.Hidden);
                            if (skip)
                            {
                                reason = "Skipped due DesignerSerializationVisibility = hidden";
                            }
                        }
                    }
                    else if(SkippedTypes.Contains(prop.PropertyType))
                    {
                        skip = true;
                        reason = "Type in the skip type list.";
                    }
                    if (!skip)
                    {
                        if (prop.PropertyType.IsPrimitive || StringTypes.Contains(prop.PropertyType))
                        {
                            try
                            {
                                if (prop.GetIndexParameters().Length > 0)
                                {
                                    c += "'" + prop.ToString() + "' [INDEXED PROPERTY]";
                                }
                                else
                                {
                                    var value = prop.GetValue(item, null);
                                    c += ("'" + value?.ToString() + "'");
                                }

                            }
                            catch (Exception ex)
                            {
                                c += $"[EXCEPTION ENCOUNTERED '{ex}']";
                            }
                        }
                        else
                        {
                            //Just complex types go TBRU
                            try
                            {
                                var val = prop.GetValue(item, null);
                                var lst = val as System.Collections.IList;
                                if (lst != null)
                                {
                                    c += "[LIST of " + lst.Count + " items]";
                                    int i = 0;

                                    var intbkp = ChildIntend;
                                    ChildIntend += "\t";
                                    foreach (var v in lst)
                                    {
                                        ++i;
                                        c += CarRet + intbkp + "#" + i + ": " +

                                            (WriteHashes ? "( " + v.GetHashCode().ToString() + ")" : "") +

                                            DumpProperties(v, ChildIntend, CurDepth + 1, ProcessKey);
                                    }
                                    ChildIntend = intbkp;

                                }
                                else
                                {
                                    if (val != null)
                                    {
                                        if (val.GetType() != item.GetType())
                                        {
                                            c += DumpProperties(val, ChildIntend, CurDepth + 1, ProcessKey);
                                        }
                                        else
                                        {
                                            c += "'" + val.ToString() + "' [SKIPPED DUE SAME TYPE AS PARENT]";
                                        }
                                    }
                                    else
                                    {
                                        c += "NULL";
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                c += $"[EXCEPTION ENCOUNTERED '{ex}']";
                            }
                        }
                    }
                    else
                    {
                        c += string.Format("[SKIPPED] - {0}", reason);
                    }
                }
                if (c != "")
                {
                    res += c;
                }

            }

            return res;
        }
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
            Fields = 2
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
            int i = (ds.Childs != null) ? ds.Childs.Length : 0;
            Array.Resize<ItemDataSet>(ref ds.Childs, i + fis.Length);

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
