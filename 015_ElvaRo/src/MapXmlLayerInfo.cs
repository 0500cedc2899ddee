/*
 * Describes one map layer: name, file name, style, layer type (Other by default) and text encoding
 * (UTF-8 by default).
 */
using System.Text;

using ElvaRo.WPF.Charting.Maps;

internal class MapXmlLayerInfo
{
    internal string m_strName;
    internal string m_strFileName;
    internal MapXmlStyleBase m_style;
    internal MapLayer.LayerType m_enumLayerType = MapLayer.LayerType.Other;
    internal Encoding m_encoding = Encoding.UTF8;

    public MapXmlLayerInfo()
    {
    }
}
