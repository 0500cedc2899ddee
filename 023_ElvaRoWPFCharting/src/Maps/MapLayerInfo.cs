/*
 * Describes one map layer: its name, file name, element info, a layer type that defaults to Other
 * and a text encoding that defaults to UTF-8.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Text;

namespace ElvaRo.WPF.Charting.Maps
{
    class MapLayerInfo
    {
        internal string m_strName;
        internal string m_strFileName;
        internal MapElementInfo m_elementInfo;
        internal MapLayer.LayerType m_layerType = MapLayer.LayerType.Other;
        internal Encoding m_encoding = Encoding.UTF8;
        public MapLayerInfo()
        {
        }
    }
}
