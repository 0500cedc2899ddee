/*
 * Reads a point style from XML, colour then index, then the value list, and closes the reader.
 */
using System.Xml;

internal class MapXmlPointStyle : MapXmlStyleBase
{
    internal int m_iColor = -1;

    public MapXmlPointStyle()
    {
    }

    internal void Read(XmlReader reader)
    {
        this.m_iColor = this.ReadIntElement(reader, tawgm.rbqwg(56864));
        this.m_iIndex = this.ReadIntElement(reader, tawgm.rbqwg(56789));
        this.ReadValueList(reader);
        reader.Close();
    }
}
