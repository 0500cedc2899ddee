// TreeBinarySerializer: GeneralTypeConverter, beside this file, is its only caller and imports
// ElvaRo.WPF.Charting.Serialization. The caller's SerializationSelectionEnum.AllPublicProperties is
// MemberKind.property here (Properties() serializes GetType().GetProperties(), the public properties) and its
// ItemDataSet.Serialize(stream) is ItemDataSet.Load.
using System;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace ElvaRo.WPF.Charting.Serialization
{
    [Serializable]
    class TreeBinarySerializer : IDisposable
    {
        #region private static bones

        [NonSerialized]
        internal static TreeBinarySerializer deserializer = new TreeBinarySerializer();

        private static int m_iProcessKey = 0;

        [NonSerialized] public int processKey;

        [Flags]
        public enum MemberKind
        {
            property = 1,
            field = 2
        }

        public MemberKind SerializationSelection = MemberKind.field;
        #endregion

        #region Dispose() Destructor
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool final)
        {

        }
        #endregion

        #region Constructor
        public TreeBinarySerializer() : this(0)
        {

        }

        public TreeBinarySerializer(int ProcessKey)
        {
            if (ProcessKey == 0)
            {
                processKey = Interlocked.Increment(ref m_iProcessKey);
            }
            else
            {
                processKey = ProcessKey;
            }
        }
        #endregion

        #region Public: Serialize object tree into ItemDataSet, optionally skipping items
        private static bool CheckAndSetObjectReferenced(object obj, int key)
        {
            ObjectReferenceAttribute attr = TypeDescriptor.GetAttributes(obj)[typeof(ObjectReferenceAttribute)] as ObjectReferenceAttribute;
            if (attr != null)
            {
                if (attr.ProcessKey == key)
                {
                    return true;
                }
            }
            Attribute[] attrs = new Attribute[] { new ObjectReferenceAttribute(key) };
            TypeDescriptor.AddAttributes(obj, attrs);
            return false;
        }

        public ItemDataSet Serialize(object val)
        {
            ItemDataSet res = new ItemDataSet();
            // Handle nulls
            if (val == null)
            {
                res.Null = true;
            }
            else
            {
                Type valType = val.GetType();
                res.TypeName = valType.FullName;
                res.Skipped = CheckAndSetObjectReferenced(val, processKey);
                if (res.Skipped)
                {
                    return res;
                }
                bool serialized = valType.IsSerializable;
                if (serialized)
                {
                    Exception err = null;
                    serialized = NativeSerialize(val, ref res.BinDump, out err);
                    if (serialized)
                    {
                        res.Null = (res.BinDump == null);
                    }
                    res.Collection = false;
                }
                if (!serialized)
                {
                    Fields(val, res);
                    Properties(val, res);
                }
            }
            return res;
        }
        #endregion

        #region Public: Restore object tree from ItemDataSet

        public static object Deserialize(object val)
        {
            TreeBinarySerializer ser = new TreeBinarySerializer();
            return ser.Deserialize(val as ItemDataSet);
        }

        public object Deserialize(ItemDataSet val)
        {
            // Skip items can be restored to default values
            if (val == null || val.Skipped)
            {
                return null;
            }
            try
            {
                // Simple objects were serialized in binary blob
                if (val.BinDump != null)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    MemoryStream mem = new MemoryStream(val.BinDump);
                    object retVal = formatter.Deserialize(mem);
                    mem.Dispose();
                    return retVal;
                }
                // Handle complex types with fields and properties (collection)
                if (val.TypeName != "")
                {
                    Type objType = Type.GetType(val.TypeName, false, true);
                    if (objType == null)
                    {
                        return null;
                    }
                    object res = null;

                    try
                    { res = Activator.CreateInstance(objType); }
                    catch (Exception)
                    {
                        return null;
                    }

                    if (val.Collection)
                    {
                        // This collection is not physically serialized, but built from sub-items
                        foreach (ItemDataSet cval in val.Childs)
                        {
                            try
                            {
                                if (cval.ItemType == MemberKind.property)
                                {
                                    BuildProperty(res, objType, cval);
                                }
                                else if (cval.ItemType == MemberKind.field)
                                {
                                    BuildField(res, objType, cval);
                                }
                            }
                            catch (Exception)
                            {
                                // Skip any issues with initializing properties. Too much variation to handle all types properly
                            }
                        }
                    }
                    return res;
                }
            }
            catch (Exception)
            {
                // Can't reconstruct -> default value
            }
            return null;
        }

        private void BuildField(object obj, Type objType, ItemDataSet val)
        {
            if (val.ItemType != MemberKind.field)
            {
                return;
            }
            FieldInfo field = objType.GetField(val.ItemName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                object value = Deserialize(val);
                field.SetValue(obj, value);
            }
        }

        private void BuildProperty(object obj, Type objType, ItemDataSet val)
        {
            if (val.ItemType != MemberKind.property)
            {
                return;
            }
            PropertyInfo prop = objType.GetProperty(val.ItemName);
            if (prop != null && prop.CanWrite)
            {
                object value = Deserialize(val);
                prop.SetValue(obj, value, null);
            }
        }
        #endregion

        #region [Un]serialize serializable object with fields recursively written in Binary

        private void Fields(object val, ItemDataSet res)
        {
            if (!SerializationSelection.HasFlag(MemberKind.field))
            {
                return;
            }

            FieldInfo[] fields = val.GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            res.Collection = true;
            res.Childs = new ItemDataSet[fields.Length];
            int i = 0;
            foreach (FieldInfo f in fields)
            {
                ItemDataSet r = new ItemDataSet();
                try
                {
                    r.ItemType = MemberKind.field;
                    r.ItemName = f.Name;

                    bool skip = false;

                    if (f.Attributes.HasFlag(FieldAttributes.NotSerialized))
                    {
                        skip = true;
                        r.Skipped = true;
                    }

                    if (!skip)
                    {
                        r = Serialize(f.GetValue(val));
                        r.ItemType = MemberKind.field;
                        r.ItemName = f.Name;
                        r.Skipped = false;
                        skip = true;
                    }
                }
                catch (Exception)
                {
                    // Something's wrong
                    r.TypeName = f.FieldType.FullName;
                    r.Skipped = true;
                }
                res.Childs[i++] = r;
            }
            Array.Resize(ref res.Childs, i);
        }

        private void Properties(object val, ItemDataSet res)
        {
            if (!SerializationSelection.HasFlag(MemberKind.property))
            {
                return;
            }

            PropertyInfo[] props = val.GetType().GetProperties();
            res.Collection = true;
            int i = (res.Childs != null) ? res.Childs.Length : 0;
            Array.Resize(ref res.Childs, i + props.Length);
            foreach (PropertyInfo prop in props)
            {
                ItemDataSet r = new ItemDataSet();
                r.ItemType = MemberKind.property;
                try
                {
                    r.ItemName = prop.Name;
                    r = Serialize(prop.GetValue(val, null));
                    r.ItemType = MemberKind.property;
                    r.ItemName = prop.Name;
                    r.Skipped = false;
                }
                catch (Exception)
                {
                    // Something's wrong
                    r.TypeName = prop.PropertyType.FullName;

                    r.Skipped = true;
                }
                res.Childs[i++] = r;
            }
        }

        private static bool NativeSerialize(object val, ref byte[] bin, out Exception err)
        {
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                MemoryStream mem = new MemoryStream();
                formatter.Serialize(mem, val);
                bin = mem.ToArray();
                mem.Dispose();
            }
            catch (Exception e)
            {
                err = e;
                return false;
            }
            err = null;
            return true;
        }
        #endregion

        #region Helper class describing serialized data

        // Describes serialized data
        [Serializable]
        public class ItemDataSet
        {
            public MemberKind ItemType; // property/field?
            public string TypeName = ""; // Type name (reflection)
            public string ItemName = ""; // Field/property name
            public byte[] BinDump; // Complete serialized data (if possible)
            public bool Null;
            public bool Skipped;
            public bool Collection;
            public ItemDataSet[] Childs; // Collection items

            public override string ToString()
            {
                string text = "";
                if (!string.IsNullOrEmpty(ItemName))
                {
                    text = ItemName + "=";
                }
                else
                {
                    text = TypeName + " ";
                }
                if (Null)
                {
                    text += "NULL";
                }
                else if (Skipped)
                {
                    text += "SKIPPED";
                }
                else if (BinDump != null)
                {
                    text = text + "BINARY[" + BinDump.Length.ToString() + "]";
                }
                else if (Collection)
                {
                    text = text + "COLLECTION [" + Childs.Length.ToString() + "]";
                }
                return text;
            }

            public void Save(Stream str)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(str, this);
            }

            public static ItemDataSet Load(Stream str)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                return formatter.Deserialize(str) as ItemDataSet;
            }
        }
        #endregion
    }
}

// ObjectReferenceAttribute: used only by the serializer above.
/// <summary>
/// Marks an object as already visited during one tree walk.
/// </summary>
internal class ObjectReferenceAttribute : System.Attribute
{
    public int ProcessKey;
    public int ReferenceCount = 1;

    public ObjectReferenceAttribute(int processKey)
    {
        ProcessKey = processKey;
    }
}
