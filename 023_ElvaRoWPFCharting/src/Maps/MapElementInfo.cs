/*
 * Base for map elements read from XML: it holds an id and child ids and supplies helpers that
 * subclasses call in sequence on one forward-only reader.
 */
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps
{
    class MapElementInfo
    {
        internal int m_iId = -1;
        internal List<int> m_listChildIds = new List<int>();
        public MapElementInfo()
        {
        }
        /// <summary>
        /// Skips forward to the next element with that name and reads its content as an int; if
        /// none follows, the read throws.
        /// </summary>
        protected int ReadInt(XmlReader reader, string elementName)
        {
            reader.ReadToFollowing(elementName);
            return reader.ReadElementContentAsInt();
        }

        protected string ReadString(XmlReader reader, string elementName)
        {
            reader.ReadToFollowing(elementName);
            return reader.ReadElementContentAsString();
        }

        protected void ReadChildren(XmlReader reader)
        {
            reader.ReadToFollowing(ResourceStrings.Get(62973));
            if (reader.NodeType == XmlNodeType.Element)
            {
                XmlReader xmlreader = reader.ReadSubtree();
                // After the first child, names are the prefix plus 1, 2, and so on; the first
                // missing name ends the subtree, and with it the loop.
                int num = 1;
                xmlreader.ReadToFollowing(ResourceStrings.Get(62747));
                while (xmlreader.NodeType == XmlNodeType.Element)
                {
                    m_listChildIds.Add(xmlreader.ReadElementContentAsInt());
                    string text = ResourceStrings.Get(62744) + num;
                    xmlreader.ReadToFollowing(text);
                    num++;
                }
                xmlreader.Close();
            }
        }
    }
}
