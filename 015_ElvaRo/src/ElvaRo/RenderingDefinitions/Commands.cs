using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Threading;



namespace ElvaRo.RenderingDefinitions
{
    //Tool: For Arrays which may or may not contain one item.

    /// <summary>
    /// Type converter, which makes it possible to construct SingleItemArrayConverter from arrays and single items.
    /// This helps optimization as it is not critical to guarantess arrays being allocated in those cases when there is only one item to draw.
    /// </summary>
    /// <remarks> WARNING! The items in the items array in the converter should be only accessed thought indexer.</remarks>
    /// <typeparam name="T">Type of the items in array</typeparam>
    struct SingleItemArrayConverter<T>
    {
        /// <summary>
        /// Private array of items.
        /// </summary>
        private T[] m_items;
        private bool m_bIsArray;

        /// <summary>
        /// True if this struct currently contains actual array.
        /// </summary>
        public bool IsArray
        {
            get
            {
                return m_bIsArray;
            }
        }
        /// <summary>
        /// Implicit converter from single item to SingleItemArrayConverter.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static implicit operator SingleItemArrayConverter<T>(T item)
        {
            // A single item is stored as a one-element array, so the indexer returns it for every
            // index through the clamp below.
            return new SingleItemArrayConverter<T> { m_items = new T[] { item }, m_bIsArray = false };
        }
        /// <summary>
        /// Implicit converter from array of items to SingleItemArrayConverter.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static implicit operator SingleItemArrayConverter<T>(T[] items)
        {
            return new SingleItemArrayConverter<T> { m_items = items, m_bIsArray = true };
        }

        /// <summary>
        /// Implicit converter from SingleItemArrayConverter to array of items.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static implicit operator T[](SingleItemArrayConverter<T> array)
        {
            // For a converter built from one item this gives back the wrapping one-element array,
            // not null.
            return array.m_items;
        }

        //Followings are for special purposes, these implicit converters should be used in conjunction with family overrides!
        //Otherwise these could cause might-have-seemed-as-random crashes.

        /// <summary>
        /// Implicit converter from SingleItemArrayConverter to single item.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static implicit operator T(SingleItemArrayConverter<T> array)
        {
            // Same as indexing at 0; an empty array throws.
            return array[0];
        }

        /// <summary>
        /// Indexer for items.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public T this[int index]
        {
            get
            {
                // Indexes past the end return the last item, so a one-item value serves any index.
                // Example: with 3 items, index 7 returns items[2]. A negative index still throws.
                int arrLenght = m_items.Length;
                return index >= arrLenght ? m_items[arrLenght - 1] : m_items[index];
            }
            set
            {
                // Writes past the end overwrite the last item instead of throwing.
                index = Math.Min(index, m_items.Length - 1); //Fix given index so it is less than array length.
                m_items[index] = value;
            }
        }

    }



    /// <summary>
    /// Struct to encapsulate array of colors. Like SingleItemArrayConverter. 
    /// </summary>
    internal struct ArgbColorArray
    {
        /// <summary>
        /// Colors in this converter.
        /// </summary>
        private int[] m_iColors;

        /// <summary>
        /// Construct array converter from single color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static implicit operator ArgbColorArray(int color)
        {
            return new ArgbColorArray { m_iColors = new int[] { color } };
        }

        /// <summary>
        /// Create colorConverter from colors array.
        /// </summary>
        /// <param name="colors"></param>
        /// <returns></returns>
        public static implicit operator ArgbColorArray(int[] colors)
        {
            // A null array is stored as is; Length and the indexer then throw.
            return new ArgbColorArray { m_iColors = colors } ;
        }
        /// <summary>
        /// Only for debug uses!
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static implicit operator int[](ArgbColorArray array)
        {
            return array.m_iColors;
        }

        //Followings are for special purposes, these implicit converters should be used in conjunction with family overrides!
        //Otherwise these could cause might-have-seemed-as-random crashes.
        /// <summary>
        /// Get color from color array. Use index to get appropriate color.        
        /// </summary>
        /// <param name="colorArray"></param>
        /// <returns></returns>
        public static implicit operator int(ArgbColorArray colorArray)
        {
            return colorArray[0];
        }
        /// <summary>
        /// Get length of color array.
        /// </summary>
        public int Length
        {
            get { return m_iColors.Length; }
        }

        /// <summary>
        /// Indexer for color array.
        /// </summary>
        /// <param name="index">Index of the color to get. If given index is greater than colors length it is fixed to be the same.</param>
        /// <returns></returns>
        public int this[int index]
        {
            get
            {
                int arrLenght = m_iColors.Length;
                // Past-the-end indexes return the last colour, so one colour fills all points.
                // Example: with colours {A, B}, index 5 gives B.
                return index >= arrLenght ? m_iColors[arrLenght - 1] : m_iColors[index];
                
            }
            set
            {
                index = Math.Min(index, m_iColors.Length - 1); //Fix given index so it is less than array length.

                m_iColors[index] = value;
            }
        }


    }

    /// <summary>
    /// Attribute marking an object as processed with a given process key.
    /// </summary>
    internal class ProcessedAttribute : Attribute
    {
        /// <summary>
        /// Key of the process which handled the object.
        /// </summary>
        public int ProcessKey = 0;
        /// <summary>
        /// Usage count.
        /// </summary>
        public int UseCount = 1;

        public ProcessedAttribute(int ProcessKeyParam)
        {
            ProcessKey = ProcessKeyParam;
        }
    }

    /// <summary>
    /// Each instance gets a process key used to mark objects it has already visited through
    /// TypeDescriptor attributes.
    /// </summary>
    class TreeBinarySerializer : IDisposable
    {
        [NonSerialized]
        private static string m_path = "d:\\temp\\bindumps\\log2.txt";
        private static void Log(string msg)
        {
            int start = Environment.TickCount;
            bool success = false;
            // While success is false and the time limit has not passed, this condition is false,
            // so the loop body does not run.
            while (success || Environment.TickCount > start + 1000) 
            {
                try
                {
                    StreamWriter writer = new StreamWriter (m_path);
                    writer.WriteLine(msg);
                    writer.Dispose();
                    success = true;
                }
                catch
                {

                }
            }
        }

        #region Dispose pattern implementation
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {

        }
        #endregion
        /// <summary>
        /// A key of 0 asks for a fresh key from the shared counter.
        /// </summary>
        public TreeBinarySerializer():this(0)
        {
           
        }

        private static int m_iProcessKey = 0;
       
       
        [Serializable]
        internal class ItemDataSet
        {
            public string TypeName = "";
            public string ItemName = "";
            public byte[] BinDump = null;
            public bool Null = false;
            public bool Skipped = false;
            public bool Collection = false;
            public SerializedThings ItemType;
            public ItemDataSet[] Childs = null;

            public override string ToString()
            {
                string retStr = "";
                if (!string.IsNullOrEmpty(ItemName))
                {
                    retStr = ItemName + ": ";
                }
                else
                {
                    retStr = TypeName + "; ";
                }
                if (Null)
                    retStr += "NULL";
                else if (Skipped)
                    retStr += "Skipped";
                else if (BinDump != null)
                    retStr += "Bin: " + BinDump.Length.ToString() + " bytes";
                else if (Collection)
                    retStr += "Collection of " + Childs.Length.ToString() + " items";

                return retStr;

            }
        }
        /// <summary>
        /// Select which things to serialize.
        /// </summary>
        [Flags]
        public enum SerializedThings
        {
            Properties = 1,
            Fields = 2,

        }

        [NonSerialized]  
        public int ProcessKey = 0;
        /// <summary>
        /// Default bitfield, what to serialize and what not.
        /// Defaults to serialize fields.
        /// </summary>
        public SerializedThings SerializationSelection = SerializedThings.Fields;

        public TreeBinarySerializer(int ProcessKey)
        {
            // Interlocked keeps keys unique across threads; the counter starts at 0, so generated
            // keys start at 1 and never clash with the 0 request value.
            if (ProcessKey == 0)
                this.ProcessKey = Interlocked.Increment(ref m_iProcessKey);
            else
                this.ProcessKey = ProcessKey;
        }

        /// <summary>
        /// Returns true if the item was already marked with this key; otherwise it marks the item
        /// and returns false, so the first call for an object says not yet processed and later
        /// calls say processed. The attribute is added through TypeDescriptor, not to the type
        /// itself.
        /// </summary>
        static bool CheckProcessed(object item, int ProcessKey)
        {
            AttributeCollection ac = System.ComponentModel.TypeDescriptor.GetAttributes(item);
            ProcessedAttribute rule = ac[typeof(ProcessedAttribute)] as ProcessedAttribute;
            if (rule != null && rule.ProcessKey == ProcessKey)
            {
                return true;
            }
            else
            {
                Attribute[] runAtt = new Attribute[] { new ProcessedAttribute(ProcessKey) };
                System.ComponentModel.TypeDescriptor.AddAttributes(item, runAtt);
                return false;
            }
        }


    }

    // Delegate entry to control
    internal class DelegateListEntry
    {
        /// <summary>
        /// Construct a new delegate list entry.
        /// </summary>
        /// <param name="entryDelegate"></param>
        /// <param name="paramsArray"></param>
        internal DelegateListEntry(Delegate entryDelegate, object[] paramsArray)
        {
            m_deleg = entryDelegate;
            m_aParams = paramsArray;
        }
        /// <summary>
        /// Delegate.
        /// </summary>
        internal Delegate m_deleg;
        /// <summary>
        /// Params for the delegate.
        /// </summary>
        internal object[] m_aParams;
    }

    /// <summary>
    /// Class for drawing moved text,
    /// where text is inserted at the passed rectangle location
    /// and rendered vertically in the center.
    /// </summary>
    internal class TextWithDimensions
    {
        /// <summary>
        /// Create new object that holds text string
        /// and corresponding screen area for that string.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="rectTextMeasured"></param>
        internal TextWithDimensions(string text, RectangleRD rectTextMeasured)
        {
            m_strText = text;
            m_rectTextMeasured = rectTextMeasured;
        }
        /// <summary>
        /// Create new object for a text and its area; categoryTitle marks a legend category title.
        /// </summary>
        internal TextWithDimensions(string text, RectangleRD rectTextMeasured, bool categoryTitle)
            : this(text, rectTextMeasured)
        {
            m_bCategoryTitle = categoryTitle;
        }
        /// <summary>
        /// Text is a legend category title.
        /// </summary>
        internal bool m_bCategoryTitle;
        /// <summary>
        /// Text to draw.
        /// </summary>
        internal string m_strText;
        /// <summary>
        /// Rectangle / graphical area which was reserved for the text.
        /// </summary>
        internal RectangleRD m_rectTextMeasured;
    }


}
