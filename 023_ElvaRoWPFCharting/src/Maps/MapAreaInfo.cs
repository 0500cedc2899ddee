/*
 * Reads one map area's color, id, line color, line width and child ids from XML into fields that
 * stay -1 until read.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps
{
    class MapAreaInfo : MapElementInfo
    {
        internal int m_iColor = -1;
        internal int m_iType = -1;
        internal int m_iLineColor = -1;
        internal int m_iLineWidth = -1;
        public MapAreaInfo()
        {
        }
        /// <summary>
        /// Fields are found by forward scans, so the XML must keep this order; the reader is closed
        /// afterwards.
        /// </summary>
        internal void Read(XmlReader reader)
        {
            m_iColor = ReadInt(reader, ResourceStrings.Get(62742));
            m_iId = ReadInt(reader, ResourceStrings.Get(62762));
            m_iLineColor = ReadInt(reader, ResourceStrings.Get(62752));
            m_iLineWidth = ReadInt(reader, ResourceStrings.Get(62771));
            ReadChildren(reader);
            reader.Close();
        }
    }
}
