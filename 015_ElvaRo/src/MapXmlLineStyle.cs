/*
 * Reads a line style from XML: colour, index, width and pattern, then the numbered value list. The
 * reader is closed when done.
 */
using System.Xml;

internal class MapXmlLineStyle : MapXmlStyleBase
{
    internal int m_iColor = -1;
    internal int m_iLineType = -1;
    internal int m_iWidth = -1;
    internal int m_iPattern = -1;

    public MapXmlLineStyle()
    {
    }

    /// <summary>
    /// Elements are searched forward in this order, so the document must list them in the same
    /// sequence.
    /// </summary>
    internal void Read(XmlReader reader)
    {
        this.m_iColor = this.ReadIntElement(reader, tawgm.rbqwg(56803));
        this.m_iIndex = this.ReadIntElement(reader, tawgm.rbqwg(56755));
        this.m_iWidth = this.ReadIntElement(reader, tawgm.rbqwg(56741));
        this.m_iPattern = this.ReadIntElement(reader, tawgm.rbqwg(56746));
        this.ReadValueList(reader);
        reader.Close();
    }
}
