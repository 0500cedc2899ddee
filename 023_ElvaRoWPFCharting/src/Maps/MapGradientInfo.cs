/*
 * Reads a gradient's id, type, two colors, direction and child ids from XML into fields that stay
 * -1 until read.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps
{
    class MapGradientInfo : MapElementInfo
    {
        internal int m_iType = -1;
        internal int m_iColor1 = -1;
        internal int m_iColor2 = -1;
        internal int m_iDirection = -1;
        public MapGradientInfo()
        {
        }
        /// <summary>
        /// Each field is found by a forward scan, so the XML must list them in this order; the
        /// reader is closed once the children are read.
        /// </summary>
        internal void Read(XmlReader reader)
        {
            m_iId = ReadInt(reader, ResourceStrings.Get(62803));
            m_iType = ReadInt(reader, ResourceStrings.Get(62606));
            m_iColor1 = ReadInt(reader, ResourceStrings.Get(62612));
            m_iColor2 = ReadInt(reader, ResourceStrings.Get(62637));
            m_iDirection = ReadInt(reader, ResourceStrings.Get(62630));
            ReadChildren(reader);
            reader.Close();
        }
    }
}
