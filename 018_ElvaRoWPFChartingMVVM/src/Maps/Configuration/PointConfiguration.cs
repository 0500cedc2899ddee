// PointConfiguration: the shape-file import's configuration (Maps/MapConverter reads it from the definition XML,
// Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
using System.Xml;

namespace ElvaRo.WPF.ChartingMVVM.Maps.Configuration
{
    /// <summary>
    /// Point item settings: a color and the name and field indices.
    /// </summary>
    internal class PointConfiguration : ItemConfigurationBase
    {

        internal int m_iColor = -1;

        public PointConfiguration()
        {
        }

        /// <summary>
        /// color must come before namefield; the reader is closed afterwards.
        /// </summary>
        internal void ReadFromXml(XmlReader xml)
        {
            m_iColor = ReadXmlNodeValueAsInt(xml, "color");
            m_iNameFieldIndex = ReadXmlNodeValueAsInt(xml, "namefield");
            ReadFields(xml);
            xml.Close();
        }
    }
}
