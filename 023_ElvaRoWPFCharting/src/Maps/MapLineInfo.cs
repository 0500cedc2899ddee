/*
 * Reads one map line's color, id and child ids from XML into fields that stay -1 until read.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps
{
    class MapLineInfo : MapElementInfo
    {
        internal int m_iColor = -1;
        public MapLineInfo()
        {
        }
        /// <summary>
        /// Color precedes id here, unlike the gradient; the reader is closed afterwards.
        /// </summary>
        internal void Read(XmlReader reader)
        {
            m_iColor = ReadInt(reader, ResourceStrings.Get(62787));
            m_iId = ReadInt(reader, ResourceStrings.Get(62813));
            ReadChildren(reader);
            reader.Close();
        }
    }
}
