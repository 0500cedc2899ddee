/*
 * Base for the XML map styles. It holds the style index and a list of integers, and has
 * forward-only helpers that read an element's content as an int or a string, or read a list of
 * numbered value elements.
 */
using System.Collections.Generic;
using System.Xml;

internal class MapXmlStyleBase
{
    internal int m_iIndex = -1;
    internal List<int> m_listValues = new List<int>();

    public MapXmlStyleBase()
    {
    }

    /// <summary>
    /// ReadToFollowing moves to the next element with this name. If there is none, the reader ends
    /// past the content and the read throws.
    /// </summary>
    protected int ReadIntElement(XmlReader reader, string elementName)
    {
        reader.ReadToFollowing(elementName);
        return reader.ReadElementContentAsInt();
    }

    protected string ReadStringElement(XmlReader reader, string elementName)
    {
        reader.ReadToFollowing(elementName);
        return reader.ReadElementContentAsString();
    }

    /// <summary>
    /// Reads inside a subtree of the list element, so the search cannot run past its end. It reads
    /// the first item, then names built from a prefix plus 1, 2, and so on, until one is not found.
    /// Values are appended without clearing the list.
    /// </summary>
    protected void ReadValueList(XmlReader reader)
    {
        reader.ReadToFollowing(tawgm.rbqwg(56897));
        // If the list element is missing, the reader is no longer on an element and nothing is
        // added.
        if (reader.NodeType == XmlNodeType.Element)
        {
            XmlReader subtree = reader.ReadSubtree();
            int index = 1;
            subtree.ReadToFollowing(tawgm.rbqwg(56904));
            while (subtree.NodeType == XmlNodeType.Element)
            {
                this.m_listValues.Add(subtree.ReadElementContentAsInt());
                string nextName = tawgm.rbqwg(56907) + index.ToString();
                subtree.ReadToFollowing(nextName);
                index++;
            }
            subtree.Close();
        }
    }
}
