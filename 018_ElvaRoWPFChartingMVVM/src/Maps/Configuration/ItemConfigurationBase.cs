// ItemConfigurationBase: the shape-file import's configuration (Maps/MapConverter reads it from the definition XML,
// Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
using System.Xml;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Maps.Configuration
{
    /// <summary>
    /// Base for item settings read from XML: the name field index and the list of field indices.
    /// </summary>
    internal class ItemConfigurationBase
    {
        // Items content file format constants for different types.
        internal int m_iNameFieldIndex = -1;

        internal List<int> m_listFields = new List<int>();


        public ItemConfigurationBase()
        {
        }

        /// <summary>
        /// Reads forward to the next element with the given name; elements must come in the order
        /// they are read.
        /// </summary>
        protected int ReadXmlNodeValueAsInt(XmlReader xmlReader, string s)
        {
            if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != s)
                xmlReader.ReadToFollowing(s);
            return xmlReader.ReadElementContentAsInt();
        }

        protected string ReadXmlNodeValueAsString(XmlReader xmlReader, string s)
        {
            if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != s)
                xmlReader.ReadToFollowing(s);
            return xmlReader.ReadElementContentAsString();
        }

        /// <summary>
        /// Reads f0, f1, f2 and so on in order and stops at the first missing number, so with f0,
        /// f1, f3 only two values are kept.
        /// </summary>
        protected void ReadFields(XmlReader xml)
        {
            // Move to start of fields
            if (xml.NodeType != XmlNodeType.Element || xml.Name != "fields")
                xml.ReadToFollowing("fields");

            if (xml.NodeType == XmlNodeType.Element)
            {
                // A subtree reader keeps the search for f-elements from leaving the fields
                // element.
                XmlReader subTree = xml.ReadSubtree();
                // Read fields
                int i = 1;
                subTree.ReadToFollowing("f0");
                while (subTree.NodeType == XmlNodeType.Element)
                {
                    m_listFields.Add(subTree.ReadElementContentAsInt());

                    string s = "f" + i.ToString();
                    if (subTree.NodeType != XmlNodeType.Element || subTree.Name != s)
                        subTree.ReadToFollowing(s);
                    i++;
                }
                subTree.Close();
            }
        }
    }
}
