// PointConfiguration, for MapConverter's shape-file conversion.
using System.Xml;

namespace ElvaRo.WinForms.Charting.Maps.Configuration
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
