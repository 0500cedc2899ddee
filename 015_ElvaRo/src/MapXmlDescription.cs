/*
 * Holds a map's name, description, id and parent id (both -1 by default), and its layer list.
 */
using System.Collections.Generic;

internal class MapXmlDescription
{
    internal string m_strName;
    internal string m_strDescription;
    internal int m_iId = -1;
    internal int m_iParentId = -1;
    internal List<MapXmlLayerInfo> m_listLayers = new List<MapXmlLayerInfo>();

    public MapXmlDescription()
    {
    }
}
