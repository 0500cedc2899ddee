// PolygonConfiguration: the shape-file import's configuration (Maps/MapConverter reads it from the definition XML,
// Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
using System.Xml;

namespace ElvaRo.WPF.ChartingMVVM.Maps.Configuration
{
    /// <summary>
    /// Area item settings: population field, two fill colors and a border color, all -1 until read.
    /// </summary>
    internal class PolygonConfiguration : ItemConfigurationBase
    {
        internal int m_iPopulationFieldIndex = -1;
        internal int m_iColor1 = -1;
        internal int m_iColor2 = -1;
        internal int m_iBorderColor = -1;


        public PolygonConfiguration()
        {
        }

        /// <summary>
        /// Expected order: namefield, populationfield, color1, color2, bordercolor, then fields.
        /// The reader is closed at the end.
        /// </summary>
        internal void ReadFromXml(XmlReader xml)
        {
            m_iNameFieldIndex = ReadXmlNodeValueAsInt(xml, "namefield");
            m_iPopulationFieldIndex = ReadXmlNodeValueAsInt(xml, "populationfield");
            m_iColor1 = ReadXmlNodeValueAsInt(xml, "color1");
            m_iColor2 = ReadXmlNodeValueAsInt(xml, "color2");
            m_iBorderColor = ReadXmlNodeValueAsInt(xml, "bordercolor");
            
            ReadFields(xml);
            xml.Close();
        }
    }
}
