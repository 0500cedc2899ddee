/*
 * Reads an area style from XML: index, line type, two colours and a fill style, then the numbered
 * value list. The reader is closed afterwards.
 */
using System.Xml;

internal class MapXmlAreaStyle : MapXmlStyleBase
{
    internal int m_iLineType = -1;
    internal int m_iColor1 = -1;
    internal int m_iColor2 = -1;
    internal int m_iFillStyle = -1;

    public MapXmlAreaStyle()
    {
    }

    /// <summary>
    /// Each element is searched forward from the previous one, so it must appear after it. A
    /// missing element makes the int read fail.
    /// </summary>
    internal void Read(XmlReader reader)
    {
        this.m_iIndex = this.ReadIntElement(reader, tawgm.rbqwg(56799));
        this.m_iLineType = this.ReadIntElement(reader, tawgm.rbqwg(55901));
        this.m_iColor1 = this.ReadIntElement(reader, tawgm.rbqwg(55885));
        this.m_iColor2 = this.ReadIntElement(reader, tawgm.rbqwg(55924));
        this.m_iFillStyle = this.ReadIntElement(reader, tawgm.rbqwg(55933));
        this.ReadValueList(reader);
        reader.Close();
    }
}
