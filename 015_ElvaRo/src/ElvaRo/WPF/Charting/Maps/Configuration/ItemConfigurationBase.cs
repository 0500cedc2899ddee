/*
 * Shared XML reading for map item configurations. The helpers move a forward-only XmlReader to a
 * named element and read its content. ReadFields collects the numbered child values of a fields
 * element into m_listFields.
 */
using System.Collections.Generic;
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps.Configuration {
  class ItemConfigurationBase {
    internal int m_iNameFieldIndex = -1; 

    internal List<int> m_listFields = new List<int>(); // numeric fields used for styling, tooltip and searches

    public ItemConfigurationBase() {}

    /// <summary>
    /// Seeks only when the reader is not already on element s. If no such element follows, the
    /// reader reaches the end and the content read throws.
    /// </summary>
    protected int ReadXmlNodeValueAsInt(XmlReader xmlReader, string s) {
      if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != s)
        xmlReader.ReadToFollowing(s);
      return xmlReader.ReadElementContentAsInt();
    }

    protected string ReadXmlNodeValueAsString(XmlReader xmlReader, string s) {
      if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != s)
        xmlReader.ReadToFollowing(s);
      return xmlReader.ReadElementContentAsString();
    }

    /// <summary>
    /// Reads f0, f1, f2 and so on in turn. For example,
    /// &lt;f0&gt;3&lt;/f0&gt;&lt;f1&gt;7&lt;/f1&gt; appends 3 and 7, and reading stops at the first
    /// missing fN. Values are added to any already in m_listFields.
    /// </summary>
    protected void ReadFields(XmlReader xml) {
      if (xml.NodeType != XmlNodeType.Element || xml.Name != "fields")
        xml.ReadToFollowing("fields");
      if (xml.NodeType == XmlNodeType.Element) {
        List<int> listFields = new List<int>();
        XmlReader xmlNode = xml.ReadSubtree();
        int i = 1;
        // always has at least one, fields node without items not created
        xmlNode.ReadToFollowing("f0");

       while (xmlNode.NodeType == XmlNodeType.Element) {
          m_listFields.Add(xmlNode.ReadElementContentAsInt());
          string s = "f" + i.ToString();
          if (xmlNode.NodeType != XmlNodeType.Element || xmlNode.Name != s)
            xmlNode.ReadToFollowing(s);
          i++;
        }
        xmlNode.Close();
      }
    }
  } // ItemConfigurationBase

  
}
